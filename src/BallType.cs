/// <summary>
/// Ball kinds numbered from 1, so the default zero names none; bomb_large and bomb_small are
/// aliases sharing the values of bomb_1 and bomb_3.
/// </summary>
public enum BallType
{
    blue = 1,
    green = 2,
    red = 3,
    violet = 4,
    yellow = 5,
    random = 6,
    random1 = 7,
    random2 = 8,
    random3 = 9,
    random4 = 10,
    random5 = 11,
    centerball = 12,

    bomb_1 = 13,
    bomb_2 = 14,
    bomb_3 = 15,
    bomb_large = bomb_1,
    bomb_small = bomb_3,
    chameleon = 16,
    freeze = 17,
    electric = 18,
    plus_3 = 19,
    firework = 20,
    teleport = 21,
    spike = 22,
    rose = 23,
    shooting = 24
}

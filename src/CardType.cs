/// <summary>
/// Карты в порядке сложности
/// </summary>
public enum CardType
{
    /// <summary>
    /// Starts at 47; each later card is one higher, ending with card_big_BR at 65.
    /// </summary>
    card_2 = 47,
    card_3,
    card_4,
    card_5,
    card_6,
    card_7,
    card_8,
    card_9,
    card_10,
    card_A_a,
    card_A_b,
    card_A_c,
    card_A_d,
    card_B_a,
    card_B_b,
    card_B_c,
    card_B_d,
    card_big_ULU,
    card_big_BR
}

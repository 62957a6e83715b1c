/// <summary>
/// Names used as method names for Invoke, iTween keys, layers, objects, tags and animations. Each
/// value is the member's own name.
/// </summary>
public static class Strings
{
    //methods called by name
    public const string CheckEndGame = "CheckEndGame";
    /// <summary>
    /// Each constant must match the target method's name exactly, case included, because a name
    /// passed to Invoke is matched to a method only at run time; a method renamed without its
    /// constant leaves the call unmatched.
    /// </summary>
    public const string CreateBallForBox = "CreateBallForBox";
    public const string UnlockInput = "UnlockInput";
    public const string StartFall = "StartFall";
    public const string Explode = "Explode";
    public const string DoubleHit = "DoubleHit";
    public const string StartAnimating = "StartAnimating";
    public const string MoveRepeat = "MoveRepeat";
    public const string Move = "Move";
    public const string Bump = "Bump";
    public const string BounceSingle = "BounceSingle";
    public const string ChangeLineColor = "ChangeLineColor";

    //iTween keys
    public const string x = "x";
    /// <summary>
    /// These are keys in the argument tables handed to iTween, spelled as iTween reads them.
    /// </summary>
    public const string y = "y";
    public const string z = "z";
    public const string time = "time";
    public const string delay = "delay";
    public const string easetype = "easetype";
    public const string path = "path";
    public const string islocal = "islocal";
    public const string speed = "speed";

    //layers
    public const string Ball = "Ball";
    /// <summary>
    /// Layer names must match those in the project's layer settings, so a mismatch only shows once
    /// the code runs.
    /// </summary>
    public const string Card = "Card";
    public const string Block = "Block";
    public const string Booster = "Booster";
    public const string SideBorder = "SideBorder";
    public const string FallingBall = "FallingBall";
    public const string ExplodedBall = "ExplodedBall";

    //objects and tags
    public const string TopBorder = "TopBorder";
    /// <summary>
    /// Object names and tags are matched as plain strings, so renaming one in a scene or prefab
    /// needs the same change here.
    /// </summary>
    public const string BoosterBorder = "BoosterBorder";
    public const string teleport = "teleport";

    //animations
    public const string animation = "animation";
    /// <summary>
    /// Animation names are looked up by string at run time, and each must match the name in the
    /// animation assets exactly.
    /// </summary>
    public const string idle = "idle";
    public const string idle1 = "idle1";
    public const string idle2 = "idle2";
    public const string idle3 = "idle3";
    public const string explode = "explode";
    public const string salek1 = "salek1";
    public const string salek2 = "salek2";
    public const string salek3 = "salek3";
    public const string verze2 = "verze2";
    public const string ball_appier = "ball_appier";
    public const string ball_bomb_idle = "ball_bomb_idle";
    public const string ball_rose_appier = "ball_rose_appier";
    public const string block_explode = "block_explode";
    public const string block_hit = "block_hit";
    public const string card_explode = "card_explode";
    public const string cloudAnimation = "cloudAnimation";
    public const string mushroom_hit = "mushroom_hit";
    public const string pot_cup_destroyIn = "pot_cup_destroyIn";
}

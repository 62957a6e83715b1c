/// <summary>
/// Nine booster and elixir kinds numbered 0 to 8 in declaration order.
/// </summary>
public enum BoosterType
{
    RainbowBooster,
    MagicBooster,
    FireBooster,
    Elixir1,
    Elixir2,
    Elixir3,
    AliceBooster,
    RabbitBooster,
    CatBooster
}

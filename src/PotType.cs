/// <summary>
/// Pot kinds; pot1 shares Mushrooms' value 0, and Cups is 1.
/// </summary>
public enum PotType
{
    Mushrooms,
    Cups,
    pot1 = Mushrooms
}

/// <summary>
/// Add-on kinds with explicit values 100 and 1000; the default zero names neither.
/// </summary>
public enum Addons
{
    Cloud = 100,
    Chain = 1000
}

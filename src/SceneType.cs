/// <summary>
/// Scene kinds numbered 0 to 3 in declaration order, Loading first.
/// </summary>
public enum SceneType
{
    Loading,
    Menu,
    Map,
    Game
}

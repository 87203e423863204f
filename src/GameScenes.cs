/// <summary>
/// The game's screens. EnumConvert maps them to and from their names; (GameScenes)(-1) means no
/// previous scene.
/// </summary>
public enum GameScenes
{
    NONE,
    LOADING,
    MENU,
    MAP,
    GAME,
    FISHSTORE
}

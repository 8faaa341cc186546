/// <summary>
/// The title screen's content: its tabs as TitleSceneController numbers them when another screen
/// asks for one (0 or unknown opens the top).
/// </summary>
public class TitleContent
{
    public enum TabKind
    {
        NONE = 0,
        TOP = 1,
        STORY = 2,
        SUB = 3,
    }
}

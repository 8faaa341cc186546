using UnityEngine;

namespace ScriptEngine.Site
{
/// <summary>
/// What the site (the app around the engine) provides to it: the engine calls these when it wakes
/// and when it starts a story.
/// </summary>
public interface IController
{
    void OnEngineAwake();
    void OnEngineStart(Config config);
}

/// <summary>
/// Site settings read by the engine. Each has a default Instance; a site replaces it with its own
/// subclass before the engine starts.
/// </summary>
public class SystemConfig
{
    public static SystemConfig Instance = new SystemConfig();
    public virtual Language Language { get { return Language.JAPANESE; } }
}

public class DisplayConfig
{
    public static DisplayConfig Instance = new DisplayConfig();
    public virtual OrientationType Orientation { get { return OrientationType.VERTICAL; } }
    public virtual Config.DisplayFitCode DisplayFit { get { return Config.DisplayFitCode.WIDTH; } }
    public virtual Rect BasicSize { get { return new Rect(0, 0, 640, 960); } }
}

public class TextBoxConfig
{
    public static TextBoxConfig Instance = new TextBoxConfig();
    public virtual Color TextColor { get { return Color.white; } }
    public virtual Vector3 Position { get { return Vector3.zero; } }
    /// <summary>Frames to wait after a full text in each auto speed, and between steps back.</summary>
    public virtual float WaitAutoLow { get { return 90f; } }
    public virtual float WaitAutoNormal { get { return 60f; } }
    public virtual float WaitAutoHigh { get { return 30f; } }
    public virtual float WaitBack { get { return 10f; } }
    /// <summary>Characters shown a second in manual low, normal and high speed.</summary>
    public virtual float SpeedLow { get { return 15f; } }
    public virtual float SpeedNormal { get { return 25f; } }
    public virtual float SpeedHigh { get { return 50f; } }
}

public class SelectorConfig
{
    public static SelectorConfig Instance = new SelectorConfig();
    public virtual Color TextColor { get { return Color.white; } }
    public virtual SelectorStyleType Style { get { return SelectorStyleType.DEFAULT; } }
}

public class HistoryConfig
{
    public static HistoryConfig Instance = new HistoryConfig();
    public virtual Color TextColor { get { return Color.white; } }
}

public class ErrorConfig
{
    public static ErrorConfig Instance = new ErrorConfig();
    public virtual Color TextColor { get { return Color.red; } }
}
}

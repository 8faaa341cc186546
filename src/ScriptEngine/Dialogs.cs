using System;
using System.Collections.Generic;
using UnityEngine;

namespace ScriptEngine
{
/// <summary>
/// An engine dialog: a hidden "Panel" with a "Message" label and buttons, shown over the story.
/// </summary>
public abstract class EngineDialog : MonoBehaviour
{
    protected GameObject Panel;
    protected UILabel Message;

    protected virtual void Awake() {
        Panel = HierarchyBuilder.Child(transform, "Panel");
        Message = HierarchyBuilder.Label(Panel.transform, "Message", string.Empty);
        Panel.SetActive(false);
    }

    protected GameObject AddButton(string name, string text, Action action) {
        return HierarchyBuilder.Button(Panel.transform, name, text, action);
    }

    protected void Open(string message) {
        Message.text = message;
        Panel.SetActive(true);
    }

    public bool IsShowing() {
        return Panel != null && Panel.activeSelf;
    }

    public virtual void Hide() {
        Panel.SetActive(false);
    }

    protected static T Find<T>(ref T instance) where T : EngineDialog {
        if (instance == null) {
            instance = FindObjectOfType<T>();
        }
        return instance;
    }
}

/// <summary>
/// Asks whether to stop reading; yes sends the engine a finish to the story list.
/// </summary>
public class NFinishDialog : EngineDialog
{
    static NFinishDialog _Instance;
    public static NFinishDialog Singleton() { return Find(ref _Instance); }

    protected override void Awake() {
        base.Awake();
        _Instance = this;
        AddButton("Yes", global::Message.Yes, () => {
            Hide();
            StoryHandler.Singleton().Site2Engine.OnReceiveFinishSetting(new FinishSetting { Destination = FinishDestination.STORY_SELECT });
        });
        AddButton("No", global::Message.No, Hide);
    }

    public void Show() {
        Open(global::Message.NovelFinishConfirm);
    }
}

/// <summary>
/// Tells of a clear or a secret ending reached; shown only when the story gives one.
/// </summary>
public class NSecretDialog : EngineDialog
{
    static NSecretDialog _Instance;
    public static NSecretDialog Singleton() { return Find(ref _Instance); }

    protected override void Awake() {
        base.Awake();
        _Instance = this;
        AddButton("Close", global::Message.OK, Hide);
    }

    public void Show(int clearNumber, int secretNumber) {
        if (secretNumber > 0) {
            Open(string.Format(global::Message.NovelSecretEnding, secretNumber));
        } else if (clearNumber > 0) {
            Open(string.Format(global::Message.NovelEndingClear, clearNumber));
        }
    }
}

/// <summary>
/// Shows the love score against the score that decides the branch; nothing when there is no score.
/// </summary>
public class NLoveDialog : EngineDialog
{
    static NLoveDialog _Instance;
    public static NLoveDialog Singleton() { return Find(ref _Instance); }

    protected override void Awake() {
        base.Awake();
        _Instance = this;
        AddButton("Close", global::Message.OK, Hide);
    }

    public void Show(int score, int branchScore) {
        if (score == int.MinValue) {
            return;
        }
        Open(string.Format(global::Message.NovelLoveScore, score, branchScore));
    }
}

/// <summary>
/// Play options: BGM on/off and the text speed; saved when closed.
/// </summary>
public class NOptionSocialDialog : EngineDialog
{
    static NOptionSocialDialog _Instance;
    public static NOptionSocialDialog Singleton() { return Find(ref _Instance); }

    PlaySetting _Setting;
    UILabel _Bgm;
    UILabel _Speed;

    static readonly TextSpeed[] SPEEDS = { TextSpeed.MANUAL_LOW, TextSpeed.MANUAL_NORMAL, TextSpeed.MANUAL_HIGH };

    protected override void Awake() {
        base.Awake();
        _Instance = this;
        _Bgm = AddButton("Bgm", string.Empty, ToggleBgm).GetComponentInChildren<UILabel>(true);
        _Speed = AddButton("Speed", string.Empty, NextSpeed).GetComponentInChildren<UILabel>(true);
        AddButton("Close", global::Message.OK, Hide);
    }

    public void Show(PlaySetting setting) {
        _Setting = setting;
        Refresh();
        Open(global::Message.NovelOption);
    }

    void Refresh() {
        _Bgm.text = string.Format(global::Message.NovelOptionBgm, _Setting.BgmOnOFf ? global::Message.NovelOn : global::Message.NovelOff);
        _Speed.text = string.Format(global::Message.NovelOptionSpeed, _Setting.Speed);
    }

    void ToggleBgm() {
        StoryHandler.Singleton().Site2Engine.OnSetNovelBgm(!_Setting.BgmOnOFf);
        _Setting.BgmOnOFf = StoryHandler.Singleton().Setting.BgmOnOFf;
        Refresh();
    }

    /// <summary>
    /// Low, normal, high, low...; the text goes on at the new speed.
    /// </summary>
    void NextSpeed() {
        int i = Array.IndexOf(SPEEDS, _Setting.Speed);
        _Setting.Speed = SPEEDS[(i + 1) % SPEEDS.Length];
        StoryHandler.Singleton().Site2Engine.OnReceiveTextProgress(new TextProgress { CurrentSpeed = _Setting.Speed });
        Refresh();
    }

    public override void Hide() {
        if (_Setting != null) {
            _Setting.Save();
        }
        base.Hide();
    }
}

/// <summary>
/// Offers to skip: to the next choice, or to the end when no choice is left.
/// </summary>
public class NJumpDialog : EngineDialog
{
    static NJumpDialog _Instance;
    public static NJumpDialog Singleton() { return Find(ref _Instance); }

    protected override void Awake() {
        base.Awake();
        _Instance = this;
        AddButton("Yes", global::Message.Yes, () => {
            Hide();
            StoryHandler h = StoryHandler.Singleton();
            TextProgress p = h.Progress;
            p.CurrentSpeed = TextSpeed.SKIP;
            h.Site2Engine.OnReceiveTextProgress(p);
        });
        AddButton("No", global::Message.No, Hide);
    }

    public void Show(bool allChoicesFilled) {
        Open(allChoicesFilled ? global::Message.NovelSkipToEnd : global::Message.NovelSkipToChoice);
    }
}

/// <summary>
/// The lines read so far, one label each ("Line0"...), speaker first.
/// </summary>
public class NHistoryDialog : EngineDialog
{
    static NHistoryDialog _Instance;
    public static NHistoryDialog Singleton() { return Find(ref _Instance); }

    GameObject _List;

    protected override void Awake() {
        base.Awake();
        _Instance = this;
        AddButton("Close", global::Message.OK, Hide);
    }

    public void Show(List<ArticleText> history) {
        if (_List != null) {
            Destroy(_List);
        }
        _List = HierarchyBuilder.Child(Panel.transform, "List");
        for (int i = 0; i < history.Count; i++) {
            ArticleText t = history[i];
            UILabel l = HierarchyBuilder.Label(_List.transform, "Line" + i,
                string.IsNullOrEmpty(t.Speaker) ? t.Message : t.Speaker + ": " + t.Message);
            l.color = Site.HistoryConfig.Instance.TextColor;
        }
        Open(global::Message.History);
    }
}

/// <summary>
/// The mask drawn over the story while the scene changes: Close covers it.
/// </summary>
public class MaskingTransitionPlayer : MonoBehaviour
{
    static MaskingTransitionPlayer _Instance;
    GameObject _Mask;

    public static MaskingTransitionPlayer Singleton() {
        if (_Instance == null) {
            _Instance = FindObjectOfType<MaskingTransitionPlayer>();
        }
        return _Instance;
    }

    void Awake() {
        _Instance = this;
        _Mask = HierarchyBuilder.Child(transform, "Mask");
        UITexture t = _Mask.AddComponent<UITexture>();
        t.color = Color.black;
        _Mask.SetActive(false);
    }

    public void Close() {
        _Mask.SetActive(true);
    }
}
}

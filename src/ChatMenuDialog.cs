/*
 * Runs the in-story menu panel, which slides in and out with a TweenPosition. A four-state status
 * lets Toggle, Toggle_BGM and Button_Finish act only once a slide has finished. Showing takes the
 * current PlaySetting from StoryHandler and syncs the BGM button; Hiding and OnDestroy save that
 * setting. The instance is looked up lazily, and the object deactivates itself in Start.
 */
using System.Collections;
using UnityEngine;

public class ChatMenuDialog : MonoBehaviour
{
    // --- Consts & defined

    enum status
    {
        hide, hiding, showing, show,
    }

    /// <summary>
    /// Swaps the UIButton's normal sprite between the two configured names.
    /// </summary>
    [System.Serializable]
    public struct ToggleButton
    {
        public string SpriteOn;
        public string SpriteOff;
        public UIButton MyButton;

        public void Switch( bool onOff )
        {
            if (onOff) MyButton.normalSprite = SpriteOn;
            else       MyButton.normalSprite = SpriteOff;
        }
    }

    // --- Static fields, properties

    static ChatMenuDialog _Instance = null;

    // --- Fields, properties

    [SerializeField]
    BoxCollider _collider = null;
    [SerializeField]
    TweenPosition _Tween = null;
    [SerializeField]
    GameObject _panel = null;
    [SerializeField]
    ToggleButton _BgmToggleButton = default(ToggleButton);

    /// <summary>
    /// hiding and showing are in-between states; Toggle ignores calls made during them.
    /// </summary>
    status _Status = status.hide;

    bool _toggle_bgm = false;

    ScriptEngine.PlaySetting _Option = null;

    // --- Methods

    public static ChatMenuDialog Singleton()
    {
        if (_Instance == null)
        {
            _Instance = GameObject.FindObjectOfType<ChatMenuDialog>();
        }
        return _Instance;
    }

    void Start()
    {
        gameObject.SetActive( false );
    }

    void OnDestroy()
    {
        if (_Option != null)
        {
            _Option.Save();
        }
    }

    public void DiActive()
    {
        HideSoon();
        _collider.enabled = false;
    }
    public void Active()
    {
        _collider.enabled = true;
    }

    /// <summary>
    /// Snaps the panel to the tween's start position without animating. Unlike Hiding, it does not
    /// save _Option.
    /// </summary>
    public void HideSoon()
    {
        _panel.transform.localPosition = _Tween.from;
        _Status = status.hide;
    }
    
    public void Toggle()
    {
        if (_Status == status.show) StartCoroutine( Hiding() );
        else
        if (_Status == status.hide) StartCoroutine( Showing() );
    }
    /// <summary>
    /// The status stays at hiding for the whole tween duration, so taps during the slide are
    /// dropped.
    /// </summary>
    IEnumerator Hiding()
    {
        if (_Status != status.show) yield break;

        if (_Option != null) _Option.Save();

        _Status = status.hiding;
        _Tween.PlayReverse();

        yield return new WaitForSeconds( _Tween.duration );
        _Status = status.hide;
    }
    IEnumerator Showing()
    {
        if (_Status != status.hide) yield break;

        // The setting is fetched again on every open and kept in _Option so that Hiding and
        // OnDestroy can save it.
        _Option = ScriptEngine.StoryHandler.Singleton().Setting;
        SetBGMButton();

        _Status = status.showing;
        _Tween.PlayForward();

        yield return new WaitForSeconds( _Tween.duration );
        _Status = status.show;
    }

    public void Toggle_BGM()
    {
        // Since show is reached only through Showing, _Option is non-null past this check.
        if (_Status != status.show) return;

        if (_Option.BgmOnOFf) _Option.BgmOnOFf = false;
        else                  _Option.BgmOnOFf = true;
        // The engine is told the new BGM state, the button sprite is updated, and the menu closes,
        // which saves _Option.
        ScriptEngine.StoryHandler.Singleton().Site2Engine.OnSetNovelBgm( _Option.BgmOnOFf );
        SetBGMButton();
        StartCoroutine( Hiding() );
    }
    private void SetBGMButton()
    {
        _BgmToggleButton.Switch( _Option.BgmOnOFf );
    }

    public void Button_Finish()
    {
        if (_Status != status.show) return;
        // The finish dialog opens and the menu slides closed at the same time.
        ScriptEngine.NFinishDialog.Singleton().Show();
        StartCoroutine( Hiding() );
    }
}

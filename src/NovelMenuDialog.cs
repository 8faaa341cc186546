/*
 * Slides an options menu in and out with a tween and handles its buttons. The status cycles hide,
 * showing, show, hiding, and each move waits the tween's duration; Toggle starts a move only from
 * hide or show. Play settings are fetched from StoryHandler on each open and saved on close and on
 * destroy. Buttons act only while the menu is fully shown and close it afterward.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ScriptEngine;

public class NovelMenuDialog : MonoBehaviour
{
    private static NovelMenuDialog _Instance = null;




    enum status
    {
        hide,
        hiding,
        showing,
        show,
    }

    [SerializeField]
    private BoxCollider _collider;

    [SerializeField]
    private TweenPosition _Tween;

    status _Status = status.hide;

	[SerializeField]
	private GameObject _panel;

    [System.Serializable]
    public struct ToggleButton
    {
        public string SpriteOn;
        public string SpriteOff;
        public UIButton MyButton;

        /// <summary>
        /// Puts SpriteOn on the button's normal sprite when true and SpriteOff when false.
        /// </summary>
        public void Switch(bool onOff)
        {
            if (onOff == true)
            {
                MyButton.normalSprite = SpriteOn;
            }
            else
            {
                MyButton.normalSprite = SpriteOff;
            }
        }

    }


    [SerializeField]
    private ToggleButton _BgmToggleButton;


    //オプション
    private bool _toggle_bgm = true;


    /// <summary>
    /// Null until the first Showing; buttons read it only in show, which is reached only after
    /// Showing has assigned it.
    /// </summary>
    private PlaySetting _Option = null;

    public static NovelMenuDialog Singleton()
    {
        if (_Instance == null)
        {
            _Instance = (NovelMenuDialog)GameObject.FindObjectOfType<NovelMenuDialog>();
        }

        return _Instance;
    }


    void Start()
    {
        HideSoon();
    }

    void OnDestroy()
    {
        if (_Option != null)
        {
            _Option.Save();
        }
    }


    /// <summary>
    /// Snaps the menu closed and disables the collider until Active enables it again.
    /// </summary>
    public void DiActive()
    {
        HideSoon();
        _collider.enabled = false;
    }

    public void Active()
    {
        _collider.enabled = true;
    }

    public void HideSoon()
    {
        // Placing the panel at the tween's from position puts it where PlayReverse ends, with no
        // animation.
        _panel.transform.localPosition = _Tween.from;
        _Status = status.hide;
    }

    public void Toggle()
    {

        // Calls made during showing or hiding are dropped.
        if (_Status == status.show)
        {
            StartCoroutine(Hiding());
        }
        else if (_Status == status.hide)
        {
            StartCoroutine(Showing());
        }

    }

    private IEnumerator Hiding()
    {
        if (_Status != status.show)
        {
            yield break;
        }

		// Settings are saved every time the menu closes, not only on destroy.
		if ( _Option != null ){
			_Option.Save();
		}

        _Status = status.hiding;

        _Tween.PlayReverse();

        yield return new WaitForSeconds(_Tween.duration);

        _Status = status.hide;

    }

    private IEnumerator Showing()
    {
        if (_Status != status.hide)
        {
            yield break;
        }

        // Settings are read again on every open, so the button sprite matches the current value.
        _Option = StoryHandler.Singleton().Setting;
        SetBGMButton();

        _Status = status.showing;

        _Tween.PlayForward();

        yield return new WaitForSeconds(_Tween.duration);

        _Status = status.show;
    }

    /**
     * メニューボタンたち
     * */

    //BGMのオンオフ
    public void Toggle_BGM()
    {

        if (_Status != status.show)
        {
            return;
        }

        // Flips the flag, tells the engine, updates the sprite and then closes the menu.
        if (_Option.BgmOnOFf == true)
        {
            _Option.BgmOnOFf = false;
        }
        else
        {
            _Option.BgmOnOFf = true;
        }

        StoryHandler.Singleton().Site2Engine.OnSetNovelBgm(_Option.BgmOnOFf);

        SetBGMButton();
        StartCoroutine(Hiding());
    }

    private void SetBGMButton()
    {
        _BgmToggleButton.Switch(_Option.BgmOnOFf);
    }

    public void Button_Finsih()
    {
        if (_Status != status.show)
        {
            return;
        }

        NFinishDialog.Singleton().Show();
        StartCoroutine(Hiding());

    }


}

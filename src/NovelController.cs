/*
 * Drives a scrolling novel view from the story engine: it registers its own methods as the
 * engine's display callbacks, turns each incoming block of lines into rows in NovelDialog, and
 * reacts when scrolling stops on a row. A three-state status controls the flow. While it is
 * playing, lines arrive and centered rows change the BGM. It becomes loading_api once the last row
 * is centered after the player has stopped, and finish after the next-chapter prompt is added.
 * OnAfterLoadScript sets the status back to playing, and ReadNextChapter clears the dialog and
 * leaves the scene only from finish. SetStoryDelegates must run before the engine can call back
 * into this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using ScriptEngine;
using System.Text.RegularExpressions;

public class NovelController : MonoBehaviour
{
    private static NovelController _Instance = null;

    private bool _isAdding = false;
    private bool _isDragStart = false;
    /// <summary>
    /// Number of blocks shown since the last ClearDialog; OnShowNovelBlock forces a BGM check only
    /// while this is 0.
    /// </summary>
    public int _showCount = 0;
    /// <summary>
    /// Index within the first block whose first row is treated as centered to start the BGM; every
    /// line is counted, not only text lines, so the default 5 is the sixth line.
    /// </summary>
    public int _BGM_LINE = 5;

    private string _FullText;
    /// <summary>
    /// _StreamCount is compared with _FullText.Length plus _StreamWait, so the wait is extra count
    /// past the last character before the text counts as fully shown.
    /// </summary>
    private float _StreamCount;
    private float _StreamWait = 5f;
    private float _StreamSpeed = 25f;

    private const string URGE_BUTTON_PREFAB = "ScriptEngineNovel/NovelUrgeNext";
    private int _current_chapter_no = -1;
    private string _current_title = null;
    private bool _isEndScript = false;

    private E_STATuS _Status = E_STATuS.playing;

    private PersonalConfig _currentConfig = null;


    public event System.Action OnShownFullText;

    private enum E_STATuS
    {
        playing = 0, //再生スクリプト＆APIからロード中
        loading_api = 1,
        finish = 2, //終了フロー＆遷移中
    }

    /// <summary>
    /// Finds the instance with FindObjectOfType on first use and caches it; while none exists it
    /// returns null and searches again on the next call.
    /// </summary>
    public static NovelController Singleton()
    {
        if (_Instance == null)
        {
            _Instance = (NovelController)GameObject.FindObjectOfType<NovelController>();
        }

        return _Instance;
    }

    public void SetStoryDelegates()
    {
        var h = StoryHandler.Singleton();
        // These plain assignments replace any earlier handler, whereas the += below adds to the
        // event, so calling this method twice subscribes OnAfterLoadScript twice.
        h.Engine2Site.OnShowFullText = new ShowFullTextHandler(this.ShowFullText);
        h.Engine2Site.IsFullTextShown = new IsFullTextShownHandler(this.IsFullTextShown);
        h.Engine2Site.OnSetTextOption = new SetTextOptionHandler(this.SetTextOption);
        h.Engine2Site.OnShowLoading = new ShowDialogHandler(OnShowLoading);
        h.Engine2Site.OnEndScript = new ConfigHandler(this.OnEndScript);
		h.Engine2Site.OnShowNovelBlock = new ShowNovelLinesHandler(this.OnShowNovelBlock);
        h.Engine2Site.OnAfterLoadScript += this.OnAfterLoadScript;

        // Assigning the event inside the class replaces every existing subscriber with the
        // engine's notification.
        OnShownFullText = new System.Action(h.Site2Engine.OnShownFullText);

    }

    private void OnEndScript(Config config)
    {

    }

    private void OnShowLoading(bool isShow)
    {

    }

    void OnDisable()
    {

    }

    void Start()
    {

        NovelDialog.Singleton().OnCenterChanged += NovelController_OnCenterChanged;

        // Cached files for the current title sit under the download root in a folder named by the
        // title id, e.g. id 12 gives the root followed by "12/".
        string cache_folder = SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/";
        string bg_img = cache_folder + "background_img.png";

		NovelDialog.Singleton().SetBackgroundImg( bg_img );
    }
    
    private void OnAfterLoadScript(Config config)
    {
       // A newly loaded script undoes loading_api or finish, so centered rows change the BGM
       // again.
       _Status = E_STATuS.playing;
    	
        string title_name = SessionData.Get<string>(SessionDataKey.TITLE_NAME);
        int chapter_no = SessionData.Get<int>(SessionDataKey.CHAPTER_NO);
        SetTitle(title_name, chapter_no);

        NovelDialog.Singleton().EnableScroll();
    }

    void SetTitle(string title_name, int chapter_no)
    {
        // Title name, two spaces, the chapter number, then a fixed suffix; e.g. chapter 3 shows
        // the name, then "  3" and the suffix.
        NovelDialog.Singleton().SetTitle(title_name + "  " + chapter_no.ToString() + "話");
    }

    void NovelController_OnCenterChanged(GameObject center_child)
    {

        //終了シーンの場合は再生するBGMは変える
        if (_Status != E_STATuS.playing)
        {
            return;
        }

        // Player states other than the two cases below do nothing.
        switch (StoryHandler.Singleton().Player.Status)
        {
            case Player.StatusType.Playing:
                ChangeBGM(center_child);
                break;
            // With the player stopped, a centered row that is the grid's last child means the
            // reader scrolled to the end; any other row still updates the BGM.
            case Player.StatusType.None:
                //終わり判定

                var end = NovelDialog.Singleton().GetEndOfChild();

                bool isEnd = false;
                if (end != null)
                {
                    if (end == center_child)
                    {
                        isEnd = true;
                    }

                }

                if (isEnd)
                {
                    //ストーリー終わり＆ポジション調整！
                    StartCoroutine(LoadNext());
                    
                }
                else
                {
                    ChangeBGM(center_child);
                }



                break;

        }
    }

    void ChangeBGM(GameObject center_child)
    {
        // Only NovelScrollItem rows carry a Line; spacers from AddEmpty() have none and are
        // skipped, as are lines without articleBgm.
        var child_item = center_child.GetComponent<NovelScrollItem>();
        if (child_item != null)
        {
            NovelScrollItem item = (NovelScrollItem)child_item;
            Line l = item.m_data;

            if (l != null)
            {
                if (l.articleBgm != null)
                {
                    StoryHandler.Singleton().Site2Engine.OnAudioChanged(new ArticleSound[] { l.articleBgm });
                }
            }

        }
    }



    /// <summary>
    /// 画面寄って
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadNext()
    {
        // Setting loading_api first blocks further centering handling; scrolling stays off until
        // OnAfterLoadScript or UrgeReadNextChapter enables it again.
        _Status = E_STATuS.loading_api;
        Config conf = StoryHandler.Singleton().GetConfig();
        NovelDialog.Singleton().DisableScroll();
        yield return StartCoroutine(ScriptEngineNovelController.Singleton().OnEndScript(conf));
    }



    /**
        INTERFACE SET UP
        */
    void SetTextOption(float speed, float wait, Color color)
    {
        // Only speed and wait are stored; the wait feeds IsFullTextShown and ShowFullText.
        _StreamSpeed = speed;
        _StreamWait = wait;
    }
    //画面には表示せず、ボタンだけ貼って次の章に進むよう促す
    public void UrgeReadNextChapter(PersonalConfig config)
    {

        // Returns if the prompt was already added, so repeated calls do not add a second button.
        if (_Status == E_STATuS.finish)
        {
            return;
        }

        // Kept for ReadNextChapter, which passes it to GoingToOtherScene.
        _currentConfig = config;

        //スペース作る
        NovelDialog.Singleton().AddEmpty();
        NovelDialog.Singleton().AddEmpty();


        GameObject prefab = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(URGE_BUTTON_PREFAB));

        NovelDialog.Singleton().AddChild(prefab);

        NovelDialog.Singleton().AddEmpty();


        _Status = E_STATuS.finish;
        NovelDialog.Singleton().EnableScroll();

    }


    public void ReadNextChapter()
    {

        // Acts only after UrgeReadNextChapter has set finish and stored the config.
        if (_Status != E_STATuS.finish)
        {
            return;
        }

        ClearDialog();
        StartCoroutine(ScriptEngineNovelController.Singleton().GoingToOtherScene(_currentConfig));

    }

    void ClearDialog()
    {
        // Resetting the block count lets the first block of the next script trigger the _BGM_LINE
        // check again.
        _showCount = 0;
        _isEndScript = false;
        NovelDialog.Singleton().Clear();

    }

    /*************** ストーリープレイヤー関連のハンドラ ***************************/

    void OnShowNovelBlock(NovelBlockData d)
    {
        if (d == null)
        {
            return;
        }

        int lastPos = 0;
        int i = 0;
        foreach (Line l in d.Lines)
        {
            if (l.articleText != null)
            {
                //テキストの場合(セリフ以外も内けど、画面に表示できるのはテキストだけ)

                string msg = l.articleText.Speaker + "" + l.articleText.Message;

                // A line counts as speech when it has a speaker or its text contains one of the
                // bracket characters matched by isSpeech.
                bool isAddedEmpty = !string.IsNullOrEmpty(l.articleText.Speaker) || isSpeech(msg);
                if (isAddedEmpty)
                {
                    //セリフの時は抜く
                    if (lastPos != i - 1)
                    {
                        NovelDialog.Singleton().AddEmpty(l);
                    }

                    lastPos = i;

                }

                // The returned object is the first wrapped row of this line, or null if the
                // message produced no rows.
                GameObject obj = NovelDialog.Singleton().AddChild(l, msg);


                if (isAddedEmpty)
                {
                    NovelDialog.Singleton().AddEmpty(l);
                }


                //呼吸ごみたいなBGMが再生される対応
                if (_showCount == 0)
                {
                    // In the first block only, the line at index _BGM_LINE is passed in as if
                    // centered, so the BGM starts without scrolling; it still goes through the
                    // status and player checks.
                    if (i == _BGM_LINE)
                    {
                        NovelController_OnCenterChanged(obj);
                    }
                }


            }
            // A line may carry both text and a selector; the selector rows are appended after this
            // line's rows.
            if (l.articleSelector != null)
            {
                //セレクター
                NovelSelectController.Singleton().ShowSelector(l.articleSelector, d.CallBack_SelectChoice);
            }

            i++;
        }

        _showCount++;

    }

    bool isSpeech(string text)
    {
        // True if any of the four bracket characters appears anywhere in the text.
        string pattern = @"[「」（）]";
        if (Regex.IsMatch(text, pattern))
        {
            return true;
        }
        else
        {
            return false;
        }
    }



    /*************** ストーリープレイヤー関連のハンドラ ***************************/
    public bool IsFullTextShown()
    {
        // Empty or null text counts as fully shown.
        if (string.IsNullOrEmpty(_FullText))
        {
            return true;
        }
        else
        {
            return _StreamCount >= _FullText.Length + _StreamWait;
        }
    }

    public bool ShowFullText()
    {
        if (string.IsNullOrEmpty(_FullText))
        {
            return true;
        }
        else
        {
            // The result is taken before the jump below, so a call that skips to the end still
            // returns false; e.g. length 10, wait 5, count 4 returns false and sets count to 10,
            // and the text counts as full only once the count reaches 15.
            var fullText = _StreamCount >= _FullText.Length + _StreamWait;

            if (_StreamCount < _FullText.Length)
            {
                _StreamCount = _FullText.Length;
            }

            return fullText;
        }
    }


}

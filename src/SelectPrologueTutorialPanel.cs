/*
 * Builds the screen that lists titles whose prologue and tutorial can be played. Awake hides the
 * scroll panel and the template row, then starts GetTutorialTitleList, which fetches the list from
 * the server and fills four maps keyed by title ID: caption, sort number, display flag and scheme
 * name. CheckTitleList keeps titles whose display flag is 1, shows the panel, clones the template
 * for each through SetLayout, and sorts the grid by the clones' names, which are zero-padded sort
 * numbers. Each row's buttons either load the title's prologue story scene or open a web view
 * guide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// プロローグ・チュートリアルトップ画面用
/// プレイ可能なプロローグとチュートリアルの一覧。
/// </summary>
public class SelectPrologueTutorialPanel : MonoBehaviour
{
    /// <summary>
    /// Must be assigned in the inspector; Awake looks up Grid, Grid/BeginnerBackground and
    /// bgTexture/Label beneath it.
    /// </summary>
    [SerializeField] //画面表示対象
    private Transform scrollPanel;
    /**マスタ格納用**/
    private MTitleDto mTitle;   //タイトル
    private Dictionary<int, string> titleCaptionList;   //表示名
    private Dictionary<int, string> titleList;          //全タイトル
    private Dictionary<int, int> tutorialTitleDisp;      //タイトル一覧で表示するか
    private Dictionary<int, int> mDataSortIndex;        //ソート順格納用
    /**表示に使うもの**/
    private Dictionary<int, int> titleIdList;          //表示するタイトルID一覧
    //レイアウト格納
    private Transform grid;                          //グリッド格納用
    private GameObject tutorialPanelBase;            //複製用ベース

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Awake()
    {
        //表示対象を非表示に
        scrollPanel.gameObject.SetActive(false);
        //複製対象のレイアウトを格納し、非表示に
        tutorialPanelBase = scrollPanel.Find("Grid/BeginnerBackground").gameObject;
        // The template itself is hidden so it never shows as a row; each clone is activated in
        // SetLayout.
        tutorialPanelBase.SetActive(false);
        //表示オブジェクトの格納
        grid = scrollPanel.Find("Grid");

        scrollPanel.Find("bgTexture/Label").GetComponent<UILabel>().text = Message.TutorialMessage15;

        //全項目取得
        StartCoroutine(GetTutorialTitleList());
    }

    /// <summary>
    /// プロローグ再生
    /// </summary>
    /// <param name="titleId"></param>
    void StartPrologue(int titleId)
    {
        //対象のページレイアウトを取得
        IList<MTitleLayoutDto> _mTitlePageList = MasterDao.MTitlePageDao.GetDtoListTitle(titleId);
        //中身を1つずつ見ていく
        foreach (MTitleLayoutDto NextDto in _mTitlePageList)
        {
            // Only the first prologue-type layout entry is used. Its File value is converted to
            // the story ID and stored in session data before the story scene loads.
            if (NextDto.Type == MTitleLayoutDto.TYPE.PROLOGUE)
            {
                // プロローグ
                SessionData.Set(SessionDataKey.STORY_GSTORY_ID,Convert.ToInt32(NextDto.File));
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
                break;
            }
        }
    }

    /// <summary>
    /// チュートリアル用項目リスト作成
    /// </summary>
    private IEnumerator GetTutorialTitleList()
    {
        // サーバからの受信データ
        string responseData = string.Empty;
        //--- Webサーバと通信開始 ---//
        IDictionary<string, object> post = new Dictionary<string, object>();
        // The API is called with an empty parameter dictionary.
        IEnumerator process = CommonWebRequest.Api("/api/get_tutorial_title_list_api.php", post, (response) =>
        {
            responseData = response;
        });
        while (process.MoveNext())
        {
            yield return null;
        }
        //--- Webサーバとの通信結果を受け取る ---//

        //リスト格納領域
        titleList = new Dictionary<int, string>();
        // The maps are rebuilt on every call, so running this again discards the earlier titles.
        titleCaptionList = new Dictionary<int, string>();
        tutorialTitleDisp = new Dictionary<int, int>();
        mDataSortIndex = new Dictionary<int, int>();

        //受信データの解析
        IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        foreach (KeyValuePair<string, object> dataPair in responseDataDic)
        {
            if (dataPair.Key == "tutorial_title_list")
            {
                if (dataPair.Value != null)
                {
                    IDictionary<string, object> obj = (dataPair.Value as IDictionary<string, object>);
                    // int.Parse throws on a non-numeric key. When two entries share an m_title_id,
                    // the one with the larger key is written last and wins in all four maps.
                    foreach (KeyValuePair<string, object> dp in obj.OrderBy(x => int.Parse(x.Key)))
                    {
                        IDictionary<string, object> txt = dp.Value as IDictionary<string, object>;
                        titleCaptionList[Convert.ToInt32(txt["m_title_id"])] = (string)txt["caption"];
                        mDataSortIndex[Convert.ToInt32(txt["m_title_id"])] = Convert.ToInt32(txt["sort_number"]);
                        tutorialTitleDisp[Convert.ToInt32(txt["m_title_id"])] = Convert.ToInt32(txt["display_flag"]);
                        titleList[Convert.ToInt32(txt["m_title_id"])] = (string)txt["active_scheme_name"];
                    }
                }
            }
        }

        //対象部分確認完了
        CheckTitleList();
    }

    /// <summary>
    /// 表示対象だけを取り出す処理
    /// </summary>
    private void CheckTitleList()
    {
        //表示対象格納用
        titleIdList = new Dictionary<int, int>();
        // Shown titles get consecutive keys from 0. For example, display flags 1, 0, 1 give keys 0
        // and 1.
        int index = 0;

        foreach (var titleIds in titleList.Keys)
        {
            // Every key of titleList also has an entry here, because both maps are written
            // together in the same loop.
            if (tutorialTitleDisp[titleIds] == 1)
            {
                //表示対象としてリストに登録
                titleIdList.Add(index, titleIds);
                index++;
            }
        }

        //対象部分確認完了
        scrollPanel.gameObject.SetActive(true);

        //表示グリッド生成
        foreach (var dicId in titleIdList.Values)
        {
            //表示メソッド
            SetLayout(dicId);
        }

        // Alphabetic sorting orders the clones by name, and names are sort numbers padded to three
        // digits. So 5 becomes "005" and sorts before "012", while a sort number above 999 keeps
        // all its digits, so "1000" sorts before "200".
        UIGrid mUIGrid = grid.gameObject.GetComponent<UIGrid>();
        mUIGrid.sorting = UIGrid.Sorting.Alphabetic;
        mUIGrid.Reposition();
    }


    /// <summary>
    /// // 対象のバナー情報の表示作成メソッド
    /// </summary>
    /// <param name="dicId">ID格納ディクショナリ</param>
    public void SetLayout(int dicId)
    {
        //データ全体取得
        mTitle = MasterDao.MTitleDao.GetDto(dicId);
        //インスタンス生成
        GameObject obj = Instantiate(tutorialPanelBase, grid) as GameObject;
        // The name is the sort key used by the grid's alphabetic sorting in CheckTitleList.
        obj.name = mDataSortIndex[dicId].ToString().PadLeft(3, '0');
        obj.SetActive(true);
        obj.transform.localScale = Vector3.one;//ローカルスケールがおかしかったので修正

        //中にあるプロローグ情報の格納
        IList<MTitleAnnounceBannerDto> banner = MasterDao.MTitleAnnounceBannerDao.GetDtoListTitle(dicId);

        // With no banner list, the clone keeps the template content, with no texture, caption or
        // buttons set.
        if (banner == null)
        {
            return;
        }

        string imgUrl = string.Empty;
        // The last banner with TutorialId 1 wins; if none matches, imgUrl stays empty and is still
        // passed to the loader.
        foreach (MTitleAnnounceBannerDto dataDto in banner)
        {
            if (dataDto.TutorialId == 1)
            {
                imgUrl = dataDto.ImgUrl;
            }
        }

        //画像の表示
        LazyLoadTexture lazyLoadTexture = obj.AddComponent<LazyLoadTexture>();
        lazyLoadTexture.SetUrl(imgUrl, (texture) => {
            obj.transform.Find("TitleTexture").GetComponent<UITexture>().mainTexture = texture;
        });

        // An empty banner list still gets the image loader, but its caption and buttons are
        // skipped.
        if (banner.Count == 0)
        {
            return;
        }else
        {
            //画像以外の表示
            SetCaptionLabel(dicId, obj.transform.Find("CaptionLabel"));
            SetLPTransitionPanel(dicId, obj.transform.Find("LPTransitionPanel"));
            SetPrologue(dicId, obj.transform.Find("ProloguePanel"));
        }
    }


    /// <summary>
    /// ラベル表示パネルの制御
    /// </summary>
    /// <param name="titleId">タイトルデータのマスタID</param>
    /// <param name="intro">Panel用のTransform</param>
    private void SetIntroLabel(int titleId, Transform intro)
    {
        // The panel is shown and colored only when the master has an introduction label for the
        // title; otherwise it is hidden.
        MTitleIntroductionLabelDto dto = MasterDao.MTitleIntroductionLabelDao.GetDto(titleId);
        if (dto != null)
        {
            intro.gameObject.SetActive(true);
            intro.GetComponent<UISprite>().color = dto.BgColor;
            intro.Find("Label").GetComponent<UILabel>().text = dto.Label;
            intro.Find("Label").GetComponent<UILabel>().color = dto.TextColor;
        }
        else
        {
            intro.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// タイトル(表示名)表示領域
    /// </summary>
    /// <param name="titleId">タイトルのマスタID</param>
    /// <param name="intro">pageのTransform情報</param>
    private void SetCaptionLabel(int titleId, Transform intro)
    {
        UILabel caption = intro.GetComponent<UILabel>();
        // The caption is the title's TextColor1Str prefix followed by the server caption, and
        // mTitle must already hold this title.
        caption.text = mTitle.TextColor1Str + titleCaptionList[titleId];
    }

    /// <summary>
    /// プロローグボタン表示用
    /// </summary>
    /// <param name="titleId">タイトルのマスタID</param>
    /// <param name="intro">使用するPanel</param>
    private void SetPrologue(int titleId, Transform intro)
    {
        intro.Find("Button/Label").GetComponent<UILabel>().text = Message.TutorialMessage28;
        // EventDelegate resolves the handler by its method name, so renaming OnTapPrologue breaks
        // the button without a compile error. Parameter 0 carries the title ID.
        EventDelegate ed = new EventDelegate(this, "OnTapPrologue");
        ed.parameters[0].value = mTitle.TitleId;
        var evt = intro.Find("Button").GetComponent<UIEventTrigger>();
        evt.onClick.Add(ed);
    }

    /// <summary>
    /// チュートリアル表示用
    /// </summary>
    /// <param name="titleId">タイトルのマスタID</param>
    /// <param name="intro">使用するPanel</param>
    private void SetLPTransitionPanel(int titleId, Transform intro)
    {
        intro.Find("Button/Label").GetComponent<UILabel>().text = Message.TutorialMessage27;
        // Bound by name in the same way as the prologue button, so OnTapTitleGuide must keep this
        // exact name and its single int parameter.
        EventDelegate ed = new EventDelegate(this, "OnTapTitleGuide");
        ed.parameters[0].value = mTitle.TitleId;
        var evt = intro.Find("Button").GetComponent<UIEventTrigger>();
        evt.onClick.Add(ed);

        intro.Find("Button").gameObject.AddComponent<ButtonActionManager>();
    }

    /// <summary>
    /// ボタンアクション(プロローグ)
    /// </summary>
    /// <param name="titleId">タイトルのマスタID</param>
    public void OnTapPrologue(int titleId)
    {
        StartPrologue(titleId);
    }

    /// <summary>
    /// Opens the web view popup on the common title guide page, passing the title ID as the tid
    /// query value, for example tid=7.
    /// </summary>
    private void OnTapTitleGuide(int titleId)
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
        popup.GetComponent<WebViewPopup>().SetUrl("/webview/common_title.php?tf=52cGl1bGVfZ3VoZGU&tid=" + titleId.ToString());
    }
}

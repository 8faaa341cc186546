/*
 * Lists the campaigns of one title as buttons in a scroll panel's grid, in either the current or
 * the history view. ShowCampaignPopup stores the title ID and mode, then starts a coroutine that
 * records the mode in SessionData, fetches the title's campaign DTOs and hands them to
 * SetCampaignList with a flag that picks the filter. SetCampaignList looks up the grid and the
 * title's colours before any button is made, because CreateCampaignButton clones a template into
 * that grid and paints it with them. Tapping a button opens a web view popup for that campaign,
 * and closing clears two session flags before closing the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// キャンペーン一覧画面
public class CampaignPopup : MonoBehaviour
{
    [SerializeField]
    private Transform scrollPanel;

    /// <summary>
    /// Assigned in SetCampaignList and read by CreateCampaignButton and GridSort, so
    /// SetCampaignList must run before either.
    /// </summary>
    private Transform grid;
    private int displayMode;                // 表示モード
    private int titleId;                    // タイトルID
    private Color titleBgColor;             // タイトルの背景色
    private Color titleChColor;             // タイトルのフォントカラー

    // 表示モード：今日開催中
    private const int DISPLAY_MODE_CURRENT = 1;
    // 表示モード：過去に開催中
    private const int DISPLAY_MODE_HISTORY = 2;
    // 呼び出し側が指定する表示モード
    public enum POPUP_MODE { CAMPAIGN = DISPLAY_MODE_CURRENT, HISTORY = DISPLAY_MODE_HISTORY }

    /// <summary>
    /// mode is a plain int, so callers pass a POPUP_MODE value cast to int; any value other than 1
    /// takes the history filter in GetCampaignInfo.
    /// </summary>
    public void ShowCampaignPopup(int displayTitleId, int mode = DISPLAY_MODE_CURRENT)
    {
        displayMode = mode;
        titleId = displayTitleId;
        StartCoroutine(GetCampaignInfo());
    }

    // キャンペーン情報の取得
    private IEnumerator GetCampaignInfo()
    {
        SessionData.Set(SessionDataKey.CAMPAIGNPOPUP_SELECT_DISPLAY_MODE, displayMode);

        if (displayMode == DISPLAY_MODE_CURRENT)
        {
            // 本日開催中のキャンペーン一覧を取得
            SetCampaignList(CampaignTitleListDao.GetDtoCurrentList(titleId), false);
        }
        else
        {
            // 過去のキャンペーン一覧を取得
            SetCampaignList(CampaignTitleListDao.GetDtoCurrentList(titleId), true);
        }
        // All work is done synchronously above, so this yield only ends the coroutine.
        yield return null;
    }

    /**
     * キャンペーン一覧の表示
     *   campaignList: 表示するキャンペーンの配列
     */
    public void SetCampaignList(IList<CampaignTitleListDto> campaignList, bool historyFlag)
    {
        // 表示対象のキャンペーン数を数えるため、配列に格納する
        List<CampaignTitleListDto> campaignArray = new List<CampaignTitleListDto>();

        // Must precede every CreateCampaignButton call, which instantiates buttons under this
        // grid.
        grid = scrollPanel.Find("CampaignGrid");

        // タイトルラベル表示
        transform.Find("TitleLabel").GetComponent<UILabel>().text = MasterDao.MTitleDao.GetDto(titleId).Name;
        titleBgColor = MasterDao.MTitleDao.GetDto(titleId).BgColor4;
        titleChColor = MasterDao.MTitleDao.GetDto(titleId).TextColor2;

        // Example: three DTOs with ReleaseFlag 1, 0, 1 give two buttons in history; in the current
        // view only DTOs with EnableFlag 1 and ReleaseFlag 0 appear, so an item with both flags 1
        // shows only in history.
        foreach (CampaignTitleListDto campaignDto in campaignList)
        {
            if (historyFlag)
            {
                // 過去のもの：告知フラグが有効
                if (campaignDto.ReleaseFlag == 1)
                {
                    CreateCampaignButton(campaignDto);
                    // The list is only used for its count, to decide whether the no-data label
                    // appears.
                    campaignArray.Add(campaignDto);
                }
            }
            else
            {
                // 本日のもの：開催フラグが有効＋告知フラグが無効
                if (campaignDto.EnableFlag == 1
                    && campaignDto.ReleaseFlag == 0)
                {
                    CreateCampaignButton(campaignDto);
                    campaignArray.Add(campaignDto);
                }
            }    
        }

        // Checked against the stored displayMode rather than historyFlag; a mode other than 1 or 2
        // leaves the label hidden even when no button was made.
        if (displayMode == DISPLAY_MODE_CURRENT && campaignArray.Count == 0)
        {
            // データなしの場合、何もデータがない旨のテキストを表示
            Transform noDataLabel = transform.Find("NoDataLabel");
            noDataLabel.GetComponent<UILabel>().text = Message.CampaignNoDataLabel;
            noDataLabel.gameObject.SetActive(true);
        }

        if (displayMode == DISPLAY_MODE_HISTORY && campaignArray.Count == 0)
        {
            // データなしの場合、何もデータがない旨のテキストを表示
            Transform noDataLabel = transform.Find("NoDataLabel");
            noDataLabel.GetComponent<UILabel>().text = Message.ReceiveItemNoDataLabel;
            noDataLabel.gameObject.SetActive(true);
        }

        GridSort();
    }

    /**
     * キャンペーン一覧上にキャンペーン用ボタンを作成
     *   campaignDto: キャンペーン情報を保持するDTO
     */
    private void CreateCampaignButton(CampaignTitleListDto campaignDto)
    {
        // ボタンのbaseを取得
        GameObject baseButtonPrefab = scrollPanel.Find("ButtonBase").gameObject;

        // ボタン作成と表示
        GameObject button = Instantiate(baseButtonPrefab, grid);
        // The GameObject name holds the campaign ID as text.
        button.name = campaignDto.CampaignId.ToString();
        // Resets the clone's scale to 1 after parenting it under the grid.
        button.transform.localScale = new Vector3(1, 1, 1);
        button.SetActive(true);

        // ボタンの表示
        UILabel buttonLabel = button.transform.Find("Label").GetComponent<UILabel>();
        buttonLabel.text = campaignDto.Name;
        buttonLabel.color = titleChColor;
        button.transform.Find("Button").GetComponent<UISprite>().color = titleBgColor;

        // ボタンタップイベント設定
        EventDelegate onClick = new EventDelegate(this, "OnTapCampaign");
        // EventDelegate binds OnTapCampaign by name, so renaming that method breaks the tap; its
        // first parameter receives this campaign's ID.
        onClick.parameters[0].value = campaignDto.CampaignId;
        UIEventTrigger trigger = button.GetComponent<UIEventTrigger>();
        trigger.onClick.Add(onClick);
    }

    /**
     * キャンペーンボタンタップ時の処理
     *   campaignId: 対象キャンペーンID
     */
    public void OnTapCampaign(int campaignId)
    {
        // キャンペーン詳細のURL生成
        string currentUrl = string.Format("/webview/campaign_item.php?ca={0}", EncryptUtility.Encode(campaignId.ToString()));

        // キャンペーンWebViewプレハブのPrifab取得とポップアップ生成
        GameObject popupObj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);

        // ポップアップ初期化
        popupObj.GetComponent<WebViewPopup>().SetUrl(currentUrl);
    }

    // グリッドの並び直し
    private void GridSort()
    {
        // This local shadows the grid field; Reposition lays out all buttons created above in one
        // pass.
        UIGrid grid = this.grid.gameObject.GetComponent<UIGrid>();
        grid.Reposition();
    }

    // 「閉じる」タップ時のイベント
    public void OnCloseButton()
    {
        // Both flags are cleared before the popup closes.
        SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);
        SessionData.Set(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, false);
        CommonPopupManager.ClosePopup();
    }
}

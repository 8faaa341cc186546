/*
 * Shows one of eight story-clear popups, chosen by an integer type code, together with a shared
 * close panel and background. Awake hides the panels at startup. ShowClearPopup then switches on
 * the requested popup and turns the close panel and background on or off depending on the type. It
 * hands over to a small setter that fetches that popup's container component and calls its display
 * method. The G.STORY intro setter also reads a story id from SessionData, and the close-button
 * handler clears two exchange flags in SessionData before leaving the closing itself to
 * CommonPopupManager.
 */
using UnityEngine;

/// <summary>
/// ストーリークリアポップアップ
/// </summary>
public class StoryClearPopup : MonoBehaviour
{

    /// <summary>
    /// The numeric values are what callers pass to ShowClearPopup as popup_type. The switch
    /// compares that int against each member cast to int, so changing a value changes which popup
    /// an existing caller's number opens.
    /// </summary>
    public enum CLEAR_POPUP_TYPE
    {
        /// <summary>
        /// Each member corresponds to one serialized popup Transform below, and each switch case
        /// enables that Transform and calls its own setter.
        /// </summary>
        NEXTSTORY = 1,              // ネクストストーリーポップアップ
        GSTORY = 2,                 // G.STORYイントロポップアップ
        RECCOMNED = 3,              // レコメンドポップアップ
        REVIEW = 4,                 // レビューポップアップ
        GSTORYRECOMMEND = 5,        // G.STORYレコメンドポップアップ
        NEXTGSTORYFREE = 6,         // G.STORY→必見指令無料開放ポップアップ
        FREEGSTORYRECOMMEND = 7,    // 必見指令→G.STORYレコメンドポップアップ
        NEXTSTORYPURCHASE = 8       // スタンダードストーリー購入ポップアップ
    }

    /// <summary>
    /// Shared overlay and backdrop that ShowClearPopup turns on for some popup types and off for
    /// others.
    /// </summary>
    [SerializeField] private Transform ClosePanel; // 閉じるパネル
    [SerializeField] private Transform Backgroud; // 背景

    [SerializeField]
    private Transform NextStoryPopup; // ネクストストーリーポップアップ

    [SerializeField]
    private Transform GStoryPopup; // G.STORYイントロポップアップ

    [SerializeField]
    private Transform ReccomendPopup; // レコメンドポップアップ

    [SerializeField]
    private Transform ReviewPopup; // レビューポップアップ

    [SerializeField]
    private Transform GstoryReccomendPopup; // G.STORYレコメンドポップアップ

    [SerializeField]
    private Transform NextStoryFreePopup; // G.STORY→必見指令無料開放ポップアップ

    [SerializeField]
    private Transform FreeGstoryRecommendPopup; // 必見指令→G.STORYレコメンドポップアップ

    /// <summary>
    /// Each popup Transform needs the matching container component attached, because its setter
    /// calls Show directly on whatever GetComponent returns.
    /// </summary>
    [SerializeField]
    private Transform NextStoryPurchasePopup; // スタンダードストーリー購入ポップアップ            

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Awake()
    {
        // 各種ポップアップを非表示にする
        ClosePanel.gameObject.SetActive(false);
        // The panels start inactive so nothing is visible until ShowClearPopup enables one.
        Backgroud.gameObject.SetActive(false);
        NextStoryPopup.gameObject.SetActive(false);
        GStoryPopup.gameObject.SetActive(false);
        ReccomendPopup.gameObject.SetActive(false);
        ReviewPopup.gameObject.SetActive(false);
        GstoryReccomendPopup.gameObject.SetActive(false);
        NextStoryFreePopup.gameObject.SetActive(false);
    }

    /// <summary>
    /// クリアポップアップの表示
    /// </summary>
    public void ShowClearPopup(int popup_type)
    {

        // タイプ指定
        switch (popup_type)
        {
            //=================
            // ネクスト
            //=================
            case (int)CLEAR_POPUP_TYPE.NEXTSTORY:

                // パネル表示ON
                NextStoryPopup.gameObject.SetActive(true);
                // Types 1 to 4 and 7 show the close panel and background along with their popup.
                // For example, popup_type 1 matches NEXTSTORY, enables NextStoryPopup and the
                // overlay, and then calls SetNextStoryPanel. The popup object is made active
                // before its setter runs, so Show is called on a component whose GameObject is
                // already active.
                ClosePanel.gameObject.SetActive(true);
                Backgroud.gameObject.SetActive(true);

                // ネクストストーリーポップアップ設定
                SetNextStoryPanel();
                break;

            //=================
            // Gストーリーイントロ
            //=================
            case (int)CLEAR_POPUP_TYPE.GSTORY:

                // パネル表示ON
                GStoryPopup.gameObject.SetActive(true);
                ClosePanel.gameObject.SetActive(true);
                Backgroud.gameObject.SetActive(true);

                // Gストーリーイントロポップアップ
                SetGStoryIntroPanel();
                break;

            //=================
            // レコメンド
            //=================
            case (int)CLEAR_POPUP_TYPE.RECCOMNED:

                // パネル表示ON
                ReccomendPopup.gameObject.SetActive(true);
                ClosePanel.gameObject.SetActive(true);
                Backgroud.gameObject.SetActive(true);

                // レコメンドポップアップ
                SetReccomendPanel();
                break;
            //=================
            // 感想
            //=================
            case (int)CLEAR_POPUP_TYPE.REVIEW:

                // パネル表示ON
                ReviewPopup.gameObject.SetActive(true);
                ClosePanel.gameObject.SetActive(true);
                Backgroud.gameObject.SetActive(true);

                // レビューポップアップ
                SetReviewPanel();
                break;

            //=================
            // グレコメンド
            //=================
            case (int)CLEAR_POPUP_TYPE.GSTORYRECOMMEND:

                // パネル表示ON
                GstoryReccomendPopup.gameObject.SetActive(true);
                // Types 5, 6 and 8 explicitly switch the close panel and background off. These
                // popups therefore appear without the shared overlay, even if an earlier call had
                // left it on.
                ClosePanel.gameObject.SetActive(false);
                Backgroud.gameObject.SetActive(false);

                // Gストーリー→必見指令レコメンドポップアップ
                SetNextStoryReccomendPanel();
                break;


            //================================
            //  G.STORY→必見指令無料開放ポップアップ
            //================================
            case (int)CLEAR_POPUP_TYPE.NEXTGSTORYFREE:

                // パネル表示ON
                NextStoryFreePopup.gameObject.SetActive(true);
                ClosePanel.gameObject.SetActive(false);
                Backgroud.gameObject.SetActive(false);

                // G.STORY→必見指令無料開放ポップアップ
                SetNextStoryFreePanel();
                break;

            //================================
            //  必見指令→G.STORYレコメンドポップアップ
            //================================
            case (int)CLEAR_POPUP_TYPE.FREEGSTORYRECOMMEND:

                // パネル表示ON	
                FreeGstoryRecommendPopup.gameObject.SetActive(true);
                // FREEGSTORYRECOMMEND, unlike types 5, 6 and 8, keeps the overlay and background
                // visible.
                ClosePanel.gameObject.SetActive(true);
                Backgroud.gameObject.SetActive(true);

                // 必見指令→G.STORYレコメンドポップアップ
                SetFreeGstoryRecommendPanel();
                break;

            //================================
            //  スタンダードストーリー購入ポップアップ
            //================================
            case (int)CLEAR_POPUP_TYPE.NEXTSTORYPURCHASE:

                // パネル表示ON	
                NextStoryPurchasePopup.gameObject.SetActive(true);
                ClosePanel.gameObject.SetActive(false);
                Backgroud.gameObject.SetActive(false);

                // スタンダードストーリー購入ポップアップ
                SetNextStoryPurchasePanel();
                break;

            // Any other value, such as 0 or 9, matches no case and leaves every panel exactly as
            // it was.
            default:
                break;
        }
    }

    /// <summary>
    /// ネクストストーリーポップアップの設定
    /// </summary>
    void SetNextStoryPanel()
    {
        // The container is looked up on the popup's own Transform at each call, so no component
        // reference is kept between calls.
        NextPopupContainer nextpopup = NextStoryPopup.GetComponent<NextPopupContainer>();
        nextpopup.Show();
    }

    /// <summary>
    /// Gストーリーイントロポップアップの設定
    /// </summary>
    void SetGStoryIntroPanel()
    {
        GstoryPopupContainer gpopup = GStoryPopup.GetComponent<GstoryPopupContainer>();
        // The G.STORY id is read from SessionData at the moment of display. It must therefore
        // already be stored before ShowClearPopup is called with type 2, or the container receives
        // whatever value SessionData returns for that key.
        gpopup.ShowFromFreeEndStory(SessionData.Get<int>(SessionDataKey.GSTORY_ID));
    }

    /// <summary>
    /// レコメンドポップアップの設定
    /// </summary>
    void SetReccomendPanel()
    {
        RecommendPopupContainer repopup = ReccomendPopup.GetComponent<RecommendPopupContainer>();
        repopup.Show();
    }

    /// <summary>
    /// レビューポップアップの設定
    /// </summary>
    void SetReviewPanel()
    {
        ReviewPopupContainer repopup = ReviewPopup.GetComponent<ReviewPopupContainer>();
        repopup.Show();
    }

    /// <summary>
    /// Gストーリー→必見指令レコメンドポップアップの設定
    /// </summary>
    void SetNextStoryReccomendPanel()
    {
        // The Gstory recommend popup (type 5) is driven by NextGstoryReccomendPopupContainer,
        // found on GstoryReccomendPopup.
        NextGstoryReccomendPopupContainer repopup2 = GstoryReccomendPopup.GetComponent<NextGstoryReccomendPopupContainer>();
        repopup2.Show();
    }

    /// <summary>
    /// G.STORY→必見指令無料開放ポップアップ
    /// </summary>
    void SetNextStoryFreePanel()
    {
        // The free-unlock popup (type 6) shows through its own container, in the same way as the
        // other setters.
        NextStoryFreePopupContainer nextFreepopup = NextStoryFreePopup.GetComponent<NextStoryFreePopupContainer>();
        nextFreepopup.Show();
    }

    /// <summary>
    /// 必見指令→G.STORYレコメンドポップアップ
    /// </summary>
    void SetFreeGstoryRecommendPanel()
    {
        FreeGstoryRecommendPopupContainer freeGrecomepopup = FreeGstoryRecommendPopup.GetComponent<FreeGstoryRecommendPopupContainer>();
        freeGrecomepopup.Show();
    }

    /// <summary>
    /// スタンダードストーリー購入ポップアップ
    /// </summary>
    void SetNextStoryPurchasePanel()
    {
        // The purchase popup (type 8) uses NextStoryPurchasePopupContainer on
        // NextStoryPurchasePopup. The shared local name in this method and the previous one has no
        // effect on which component is used.
        NextStoryPurchasePopupContainer nextFreepopup = NextStoryPurchasePopup.GetComponent<NextStoryPurchasePopupContainer>();
        nextFreepopup.Show();
    }

    /// <summary>
    /// 閉じるボタンタップ処理
    /// </summary>
    public void OnTapCloseutton()
    {
        // 交換遷移フラグをリセット
        SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, 0);

        // 交換完了遷移フラグをリセット
        SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, 0);

        // ポップアップを閉じる
        CommonPopupManager.ClosePopup();
    }
}

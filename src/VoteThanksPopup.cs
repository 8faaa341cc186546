using UnityEngine;
using SolteDor;

/// <summary>
/// 選抜総選挙_投票完了ポップアップ
/// </summary>
public class VoteThanksPopup : MonoBehaviour
{
    // ポップアップタイトル
    [Header("Title"), SerializeField] private UISprite titleBackgroud;
    [SerializeField] private UILabel titleLabel;

    // 「OK」ボタン
    [Header("Button"), SerializeField] private UISprite buttonSprite;

    // ピンクの色
    Color colorPink;

    // パープルの色
    Color colorPurple;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Initialize()
    {
        // ハッシュ値からColorを設定
        ColorUtility.TryParseHtmlString("#E52A90", out colorPink);
        // Same colours as VotePopup, so the thank-you popup matches the ranking that was voted in.
        ColorUtility.TryParseHtmlString("#8346E2", out colorPurple);
    }

    /// <summary>
    /// 演出（ポップアップ表示）
    /// </summary>
    /// <param name="groupId">選抜総選挙所属グループID‐0は総合を表す</param>
    /// <param name="groupName">グループ名</param>
    public void ShowPopup(int groupId, string groupName = null)
    {
        // 初期化
        Initialize();

        // タイトル
        if (groupId == 0)
        {
            // groupId 0 means the overall ranking; groupName is read only for non-zero ids.
            titleBackgroud.color = colorPink;       // 背景色
            titleLabel.text = Message.VoteCommonMultiRanking; // 「全体ランキング・ユニットランキング」
            buttonSprite.color = colorPink;         // 「OK」ボタン色
        }
        else
        {
            titleBackgroud.color = colorPurple;     // 背景色
            titleLabel.text = groupName;            // 「全体ランキング・ユニットランキング」
            buttonSprite.color = colorPurple;       // 「OK」ボタン色
        }

        // ハートバナー
        transform.Find("Heart").GetComponent<UISprite>().spriteName = "vote_pop_bg_h_03_en";

        // EventTrigger設定
        EventDelegate del = new EventDelegate(this, "OnClose");
        // A delegate is added on every ShowPopup, so repeated calls stack OnClose handlers.
        UIEventTrigger trigger = buttonSprite.GetComponent<UIEventTrigger>();
        trigger.onClick.Add(del);
    }

    /// <summary>
    /// 「OK」ボタン
    /// </summary>
    public void OnClose()
    {
        // 現在のポップアップを閉じる
        CommonPopupManager.ClosePopup();

        // 「投票ポップアップ」が開かれている時は閉じる
        VotePopup popup = FindObjectOfType<VotePopup>();
        // Closes a second popup too, so a vote finished from VotePopup goes straight back to the
        // screen below it.
        if (popup != null)
        {
            CommonPopupManager.ClosePopup();
        }
    }

}

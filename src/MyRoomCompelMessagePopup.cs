/*
 * Popup that offers to play a forced story message now or later and reports the choice to the
 * server. Awake caches the four labels, but the text appears only once a caller invokes SetLayout,
 * which copies the title and body from MyRoomDao. The play button stores the story id in
 * SessionData, loads StoryScene and reports action 0. The close and skip buttons report action 1
 * and set a session flag. ShowTask posts the choice, refreshes MyRoomDao via the top API, and if a
 * forced message is still flagged, opens a fresh popup and calls its SetLayout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

/// <summary>
/// 強制メッセージポップアップ
/// </summary>
public class MyRoomCompelMessagePopup : MonoBehaviour {

    /// <summary>
    /// These labels are filled only by SetLayout, so they stay unset until a caller runs it.
    /// </summary>
    private UILabel titleLabel;
    private UILabel messageLabel;
    private UILabel playButtonLabel;
    private UILabel skipButtonLabel;

    // どのボタンを押したか判断する
    private int action_type;
    // 強制発生メッセージの表示・非表示状態
    private int compelMessageFlag;
    // 強制発生メッセージID
	private int compelMessageId;
    // 強制メッセージポップアップのメッセージ文章
    private string compelMessagePopupSentence;

    private const int FLAG_ON = 1;
    private const int FLAG_OFF = 0;
    /// <summary>
    /// The play_message_type values ShowTask sends: 0 when the story is played, 1 when it is closed
    /// or skipped.
    /// </summary>
    private const int COMPEL_MESSAGE_ACTION_TYPE_POPUP_PLAY = 0;
    private const int COMPEL_MESSAGE_ACTION_TYPE_CANCEL = 1;

    /// <summary>
    /// 起動時
    /// </summary>
    private void Awake() {
        // Each path must exist under this popup's root, or GetComponent is called on a missing
        // transform.
        titleLabel = transform.Find("TitleHeader/Label").GetComponent<UILabel>();
        messageLabel = transform.Find("MessageLabel").GetComponent<UILabel>();
        playButtonLabel = transform.Find("PlayButton/Label").GetComponent<UILabel>();
        skipButtonLabel = transform.Find("SkipButton/Label").GetComponent<UILabel>();
    }

    /// <summary>
    /// レイアウトを設定する
    /// </summary>
    public void SetLayout() {
        // With no arguments, string.Format still parses braces, so a literal { or } in these texts
        // must appear doubled or the call throws a FormatException.
        titleLabel.text = string.Format(MyRoomDao.CompelMessagePopupTitle);
        messageLabel.text = string.Format(MyRoomDao.CompelMessagePopupSentence);
        playButtonLabel.text = string.Format(Message.MyRoomCompelMessagePlay);
        skipButtonLabel.text = string.Format(Message.MyRoomCompelMessageSkip);
    }

    /// <summary>
    /// 再生ボタン押下時
    /// </summary>
    private void OnPlayButton() {
        // The popup is closed before the scene load and the report are started.
        CommonPopupManager.ClosePopup();
        action_type = COMPEL_MESSAGE_ACTION_TYPE_POPUP_PLAY;

        int m_gstory_id = MyRoomDao.CompelMessageId;

        // 再生する会話のIDを登録してストーリー再生
        SessionData.Set<int>(SessionDataKey.STORY_GSTORY_ID, m_gstory_id);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));

        // 会話を再生する場合は、表示したものとして記録をする
        action_type = COMPEL_MESSAGE_ACTION_TYPE_POPUP_PLAY;
        // The report coroutine is started after the scene load begins, and the two run side by
        // side.
        StartCoroutine(ShowTask(action_type));
    }


    /// <summary>
    /// 閉じるボタン押下時
    /// </summary>
    public void OnCloseButton() {
        CommonPopupManager.ClosePopup();
        action_type = COMPEL_MESSAGE_ACTION_TYPE_CANCEL;
        StartCoroutine(ShowTask(action_type));
    }

    /// <summary>
    /// 後で見るボタン押下時
    /// </summary>
    public void OnSkipButton() {
        CommonPopupManager.ClosePopup();
        action_type = COMPEL_MESSAGE_ACTION_TYPE_CANCEL;
        StartCoroutine(ShowTask(action_type));
    }

    /// <summary>
    /// 通信処理と判定処理を行う
    /// </summary>
    public IEnumerator ShowTask(int action_type) {
        // The parameter, not the field of the same name, is what is sent; the id is read fresh
        // from MyRoomDao.
        int compelMessageId = MyRoomDao.CompelMessageId;
        // キャラは制限時間表示の場合にキャラの取得を実施しているため、ここでは実行しない
        IDictionary<string, object> sendDic = new Dictionary<string, object>();
        // 会話情報を取得
        sendDic.Add("m_gstory_id", compelMessageId);
        // どのボタンを押したのか
        sendDic.Add("play_message_type", action_type);

        // 閉じるボタン押下時は、今回ログイン後の画面表示は行わず、再度ログインしたときに表示させるため、
        // そのために使用するフラグをここで記録しております。
        if (action_type == COMPEL_MESSAGE_ACTION_TYPE_CANCEL) {
            // The flag is stored only for action 1, so playing the story leaves it untouched.
            SessionData.Set<int>(SessionDataKey.MYROOM_COMPEL_MESSAGE_CHECK_FLAG, 1);
        }

        // 再生されたフラグをたてるAPI呼び出し
        yield return StartCoroutine(CommonWebRequest.Api("/api/post_compel_message_api.php", sendDic, null, true));
        // 最新の情報を取得するため、このAPIを呼び出す
        yield return StartCoroutine(CommonWebRequest.Api("/api/myroom_top_api.php", null, null, true));
        // 表示かつ再ダウンロードがうまく行っていなかったら、再度表示させるための処理
        if (MyRoomDao.CompelMessageFlag) {
            // The new popup's SetLayout runs after ShowPopup returns it; Awake alone leaves the
            // labels empty.
            GameObject MyRoomCompelMessagePopupObj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCompelMessagePopup"), null);
            MyRoomCompelMessagePopupObj.GetComponent<MyRoomCompelMessagePopup>().SetLayout();
        }
    }
}

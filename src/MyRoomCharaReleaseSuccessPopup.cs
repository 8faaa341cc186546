/*
 * Shows the result popup after a my room key has unlocked a character. Awake finds the labels,
 * Start sets the fixed message texts, and ShowPopup, called by the release popup, writes the key
 * count left.
 */
using UnityEngine;

public class MyRoomCharaReleaseSuccessPopup : MonoBehaviour
{
    // オブジェクト
    private UILabel header;
    private UILabel keyLabel;
    private UILabel keyTitle;
    private UILabel keyNumber;

    void Awake()
    {
        header = this.transform.Find("Label").GetComponent<UILabel>();
        keyLabel = this.transform.Find("MyRoomKeyLabel").GetComponent<UILabel>();
        keyTitle = this.transform.Find("MyRoomKeyNumber/Title/Label").GetComponent<UILabel>();
        keyNumber = this.transform.Find("MyRoomKeyNumber/AfterLabel").GetComponent<UILabel>();
    }

    void Start()
    {
        header.text = Message.MyRoomCharaReleaseSuccessHeaderLabel;
        keyLabel.text = Message.MyRoomCharaReleaseSuccessKeyLabel;
        keyTitle.text = Message.MyRoomCharaReleaseSuccessKeyTitleLabel;
    }

    /// <summary>
    /// マイルームキー解放成功のポップアップを表示
    /// </summary>
    /// <param name="myroomKeyCount">ユーザーが持っているマイルームキーの数</param>
    public void ShowPopup(int myroomKeyCount)
    {
        // The count is written exactly as passed, e.g. 2 shows "2".
        keyNumber.text = myroomKeyCount.ToString();
    }

    /// <summary>
    /// ポップアップを閉じる
    /// </summary>
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}

/*
 * Builds and drives the popup for unlocking a character in the my room. Awake looks up the child
 * labels, hides the character icon and calls MyRoomCharaReleaseDao.Reset, and Start fills in the
 * fixed texts. ShowPopup fills in the name, the key counts before and after use, the character
 * image and the title logo, and caches the values the tap handler needs, so it must run before
 * OnTapUseButton. Tapping either spends one key through MyroomKeyUseTask or opens the points
 * exchange popup. A successful key use leads to the success popup and then the character list, and
 * a failure shows an error and reloads MyRoomScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MyRoomCharaReleasePopup : MonoBehaviour
{
    // キー交換で使用する個数
    private const int EXCHANGE_KEY_COUNT = 1;

    // アイテムを使うか交換するかのフラグ
    private const int FLAG_ON = 1;
    private const int FLAG_OFF = 0;

    // オブジェクト
    private GameObject charaIcon;
    private UILabel charaName;
    private UILabel header;
    private UILabel keyTitle;
    private UILabel beforeMyroomKeyCount;
    private UILabel afterMyroomKeyCount;
    private UILabel keyUseButtonLabel;

    // アイテムデータID
    private int userMyroomKeyCount;
    /// <summary>
    /// These fields are set only by ShowPopup and read later by OnTapUseButton and
    /// MyroomKeyUseTask.
    /// </summary>
    private string releaseItemName;
    private int releasePoint;
    private int releaseGetItemId;
    private int releaseExchangeGetItemId;

    void Awake()
    {
        // The Find paths must match the prefab hierarchy: if a child is missing, Find returns null
        // and the following member access throws.
        charaIcon = this.transform.Find("CharaIcon").gameObject;
        charaName = this.transform.Find("CharaName").GetComponent<UILabel>();
        header = this.transform.Find("Label").GetComponent<UILabel>();
        keyTitle = this.transform.Find("MyRoomKeyNumber/Title/Label").GetComponent<UILabel>();
        beforeMyroomKeyCount = this.transform.Find("MyRoomKeyNumber/BeforeLabel").GetComponent<UILabel>();
        afterMyroomKeyCount = this.transform.Find("MyRoomKeyNumber/AfterLabel").GetComponent<UILabel>();
        keyUseButtonLabel = this.transform.Find("UseButton/Label").GetComponent<UILabel>();

        // 生成直後は非表示に
        charaIcon.SetActive(false);
        // キャラ解放結果を初期化
        MyRoomCharaReleaseDao.Reset();
    }

    void Start()
    {
        header.text = Message.MyRoomCharaReleaseHeaderLabel;
        keyTitle.text = Message.MyRoomCharaReleaseKeyTitleLabel;
        keyUseButtonLabel.text = Message.MyRoomCharaReleaseKeyUseLabel;
    }

    /// <summary>
    /// キャラ解放ポップアップを表示
    /// </summary>
    /// <param name="point">交換で必要なポイント</param>
    /// <param name="getItemId">使用するマイルームキーのゲットアイテムID</param>
    /// <param name="exchangeGetItemId">交換で必要なマイルームキーのゲットアイテムID</param>
    /// <param name="itemName">解放するキャラ名</param>
    /// <param name="imagePath">解放するキャラ画像URL</param>
    /// <param name="charaId">解放するキャラのマスターID</param>
    /// <param name="myroomKeyCount">ユーザーのマイルームキー所持数</param>
    public void ShowPopup(int point, int getItemId, int exchangeGetItemId, string itemName, string imagePath, int charaId, int myroomKeyCount)
    {
        userMyroomKeyCount = myroomKeyCount;
        releaseItemName = itemName;
        releasePoint = point;
        releaseGetItemId = getItemId;
        releaseExchangeGetItemId = exchangeGetItemId;

        // キャラ名を設定
        charaName.text = itemName;

        // マイルームキー数を表示
        if (myroomKeyCount > 0)
        {
            // マイルームキー所持数が1以上
            beforeMyroomKeyCount.text = myroomKeyCount.ToString();
            // The after value is one less than the count held, e.g. 3 keys shows "3" then "2"; a
            // count of 0 or below shows "0" for both instead of going negative.
            afterMyroomKeyCount.text = (myroomKeyCount - 1).ToString();
        } else
        {
            // マイルームキー所持数が1より小さい時は0を表示
            beforeMyroomKeyCount.text = "0";
            afterMyroomKeyCount.text = "0";
        }

        // 解放するキャラ画像を設定
        charaIcon.AddComponent<LazyLoadTexture>().SetUrl(imagePath, (texture) => {
            charaIcon.transform.Find("Loading").gameObject.SetActive(false);
            UITexture tex = charaIcon.transform.Find("Texture").GetComponent<UITexture>();
            tex.mainTexture = texture;
            tex.alpha = 0;
            charaIcon.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });
        // The title logo is requested only when the character master entry is found; otherwise the
        // logo is left unset.
        var mChara = MasterDao.MCharaDao.GetDto((int)charaId);
        if (mChara != null)
        {
            var mTitle = MasterDao.MTitleDao.GetDto(mChara.TitleId);
            // タイトルのロゴ画像を設定
            StartCoroutine(CommonWebRequest.Texture(mTitle.ImgUrl, (texture) => {
                charaIcon.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
            }));
        }

        // ポップアップ表示
        charaIcon.SetActive(true);
    }

	/// <summary>
	/// 「マイルームキーを使う」「ポイントで交換する」をタップした時に呼ばれる
	/// </summary>
	public void OnTapUseButton()
    {
        // マイルームキーを使う or ポイントで交換するのフラグ判定
        if ((userMyroomKeyCount - EXCHANGE_KEY_COUNT) >= 0)
        {
            // マイルームキーを使う
            StartCoroutine(MyroomKeyUseTask());
        }
        else
        {
            // ポイントで交換する
            GameObject myRoomCharaExchangePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCharaExchangePopup"), () => { OnCloseButton(); });
            // A key is used when at least one is held (1 - 1 >= 0); with 0 keys this exchange
            // branch runs instead. Closing the exchange popup also closes this one through
            // OnCloseButton.
            myRoomCharaExchangePopup.GetComponent<MyRoomCharaExchangePopup>().ShowMyRoomCharaExchangePopup(releasePoint, releaseExchangeGetItemId, releaseItemName);
        }
    }

    /// <summary>
    /// マイルームキーを使うタスク
    /// </summary>
    private IEnumerator MyroomKeyUseTask()
    {
        // The request carries only the release get item id. Waiting on Using ensures UseResult is
        // read after the call finishes.
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("m_get_item_id", releaseGetItemId);
        yield return StartCoroutine(MyRoomCharaReleaseDao.Using(sendDic));

        // Only a UseResult equal to FLAG_ON counts as success; any other value takes the error
        // branch.
        if (MyRoomCharaReleaseDao.UseResult == FLAG_ON)
        {
            // Closing the success popup calls ClosePopup twice (through OnCloseButton and
            // directly) and then opens the character list with MyRoomDao.MyRoomStatus.
            GameObject myRoomCharaReleaseSuccessPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCharaReleaseSuccessPopup"), () => {
                OnCloseButton();
                CommonPopupManager.ClosePopup();

                // キャラ一覧を表示
                GameObject myRoomCharaListPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCharaListPopup"));
                myRoomCharaListPopup.GetComponent<MyRoomCharaListPopup>().ShowMyRoomCharaListPopup(MyRoomDao.MyRoomStatus);
            });
            // The success popup shows the key count the DAO holds after the use call.
            myRoomCharaReleaseSuccessPopup.GetComponent<MyRoomCharaReleaseSuccessPopup>().ShowPopup(MyRoomCharaReleaseDao.MyroomKeyCount);
        }
        else
        {
            // On failure, dismissing the message closes the popup and reloads MyRoomScene.
            CommonPopupManager.ShowSmallPopupMessage(Message.ApiErrorUnknown, () => {
                CommonPopupManager.ClosePopup();
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
            });
        }
    }

    /// <summary>
    /// ポップアップを閉じる処理
    /// </summary>
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}

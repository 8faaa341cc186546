/*
 * Fills in and shows a confirmation popup for exchanging points for a My Room item, either a
 * character or a closet item such as a dress, comment pack, background or background music. A
 * caller first invokes one of the two Show methods. That method fills the shared labels through
 * SetItemBaseLayout, which also binds the button clicks, and then loads the matching icon image.
 * The bundle id and item type stored on the instance are read again when the exchange button is
 * clicked. The click closes this popup, opens the generic exchange popup and, in its callback,
 * reopens the list, closet or bundle detail popup that fits the item.
 */
using UnityEngine;

/// <summary>
///  マイルーム 交換ポップの管理
/// </summary>
public class MyRoomExchangePopup : MonoBehaviour
{
	#region Bind

	/// <summary>
	/// Child "Panel", the root under which every other element of this popup is looked up.
	/// </summary>
	private Transform scrollPanel;
	private Transform itemBaseTransform;
	private Transform exchangeButtonTransform;


	/// <summary>
	/// Only one of these three icon objects is made active per popup, chosen by the Show method
	/// that was called.
	/// </summary>
	private GameObject charaIcon;
	private GameObject closetBackgroundIcon;
	private GameObject closetFrameIcon;

	#endregion

	// アイテム種別（0:キャラ、1:クローゼット）
	private const int ITEM_TYPE_CHARA    = 0;
	private const int ITEM_TYPE_CLOSET   = 1;
	/// <summary>
	/// Holds ITEM_TYPE_CHARA or ITEM_TYPE_CLOSET. OnExchangeClosetButton reads it to decide which
	/// popup follows the exchange.
	/// </summary>
	private int itemType;

	/// <summary>
	/// Zero means a single item. Any other value is the bundle whose detail popup can be opened and
	/// which controls the second button's visibility.
	/// </summary>
	private int mBundleId;

	#region Initialize

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		scrollPanel = transform.Find("Panel");
		itemBaseTransform = scrollPanel.Find("ItemBase");

        this.charaIcon = scrollPanel.Find("IconBase/CharaIcon").gameObject;
        this.closetBackgroundIcon = scrollPanel.Find("IconBase/ClosetBackgroundIcon").gameObject;
        this.closetFrameIcon = scrollPanel.Find("IconBase/ClosetFrameIcon").gameObject;

        // All icons start hidden so that only the one later chosen by SetCharaIcon or
        // SetClosetIcon appears.
        this.charaIcon.SetActive(false);
        this.closetBackgroundIcon.SetActive(false);
        this.closetFrameIcon.SetActive(false);
    }
    #endregion

    /// <summary>
    /// マイルーム交換ポップ表示(キャラ)
    /// </summary>
    /// <param name="point">ポイント</param>
    /// <param name="exchangeGetItemId">交換IDExchangeGetItemId</param>
    /// <param name="itemName">アイテム名</param>
    /// <param name="imagePath">画像パス</param>
    /// <param name="charaId">キャラId</param>
    public void ShowMyRoomCharaExchangePopup(int point, int exchangeGetItemId, string itemName, string imagePath , int charaId)
    {
        string exchangePopupItemType = Message.MyRoomExchangePopupCharaLabel;
        SetItemBaseLayout(point, exchangeGetItemId, itemName, exchangePopupItemType);

        // When the character record is missing, the labels and buttons are already set but no icon
        // is shown and itemType is left as it was.
        MCharaDto dto = MasterDao.MCharaDao.GetDto(charaId);
        if (dto == null) { return; }
        SetCharaIcon(imagePath, dto.TitleId);
        itemType = ITEM_TYPE_CHARA;
    }

	/// <summary>
	/// マイルーム交換ポップ表示(クローゼット)
	/// </summary>
	/// <param name="point">ポイント</param>
	/// <param name="exchangeGetItemId">交換ID</param>
	/// <param name="itemName">アイテム名</param>
	/// <param name="imagePath">画像パス</param>
	/// <param name="closetTab">CLOSET TAB</param>
	/// <param name="bundleId">BundleId</param>
	public void ShowMyRoomClosetExchangePopup(int point, int exchangeGetItemId, string itemName, string imagePath, MyRoomClosetPopup.TAB closetTab, int bundleId = 0)
	{
        // This must be stored before SetItemBaseLayout runs, because SetOnClickEvent reads
        // mBundleId when binding the bundle button and deciding the button layout.
        this.mBundleId = bundleId;

        // タブに応じてアイテムタイプ名を取得
        string exchangePopupItemType = string.Empty;
        if (closetTab == MyRoomClosetPopup.TAB.DRESS_TAB)
        {
            exchangePopupItemType = Message.ClosetPopupDressTab;
        }
        else if (closetTab == MyRoomClosetPopup.TAB.COMMENT_PACK_TAB)
        {
            exchangePopupItemType = Message.ClosetPopupCommentPackTab;
        }
        else if (closetTab == MyRoomClosetPopup.TAB.BACKGROUND_TAB)
        {
            exchangePopupItemType = Message.ClosetPopupBackGroundTab;
        }
        else if (closetTab == MyRoomClosetPopup.TAB.BACKGROUNDMUSIC_TAB)
        {
            exchangePopupItemType = Message.ClosetPopupBackGroundMusicTab;
        }

        SetItemBaseLayout(point, exchangeGetItemId, itemName, exchangePopupItemType);

        // タブに応じて枠を設定する
        if (closetTab == MyRoomClosetPopup.TAB.DRESS_TAB || closetTab == MyRoomClosetPopup.TAB.COMMENT_PACK_TAB)
        {
            SetClosetIcon(imagePath, this.closetBackgroundIcon);
        }
        else if (closetTab == MyRoomClosetPopup.TAB.BACKGROUND_TAB || closetTab == MyRoomClosetPopup.TAB.BACKGROUNDMUSIC_TAB)
        {
            SetClosetIcon(imagePath, this.closetFrameIcon);
        }

        itemType = ITEM_TYPE_CLOSET;
	}

	/// <summary>
	/// ACTION:ポップアップ内のアイテムベースレイアウト部分を設定する
	/// </summary>
	/// <param name="point">交換に必要なポイント数</param>
	/// <param name="exchangeGetItemId">交換時に受け取るアイテムのId</param>
	/// <param name="itemName">アイテム名</param>
	/// <param name="itemTypeName">アイテムのタイプ名 例：好感度順ランキング１位</param>
	public void SetItemBaseLayout(int point, int exchangeGetItemId, string itemName, string itemTypeName)
	{
		// アイテム名をセット
		itemBaseTransform.transform.Find("ItemLabel").GetComponent<UILabel>().text = itemName;
		// 説明文をセット
		itemBaseTransform.transform.Find("ConfirmLabel").GetComponent<UILabel>().text = string.Format(Message.MyRoomExchangePopupComfirmMessage, point, itemTypeName);
        // 所持ポイントをセット
		itemBaseTransform.transform.Find("PointLabel").GetComponent<UILabel>().text = string.Format(Message.MyRoomExchangePopupPointLabel, UserDao.TotalPoint.ToString());
        // 交換ボタンをセット
		scrollPanel.transform.Find("ExchangeButton/Label").GetComponent<UILabel>().text = Message.MyRoomExchangePopupExchangeButton;
        // BUNDLE用　バンドル詳細を見るボタンセット
        scrollPanel.transform.Find("ExchangeBundleButton/Label").GetComponent<UILabel>().text = Message.MyRoomExchangePopupBundleExchange;

        // Each call adds new delegates to the buttons' onClick lists through SetOnClickEvent.
        SetOnClickEvent(exchangeGetItemId);
    }

    /// <summary>
    /// キャラ背景表示
    /// </summary>
    /// <param name="imagePath">画像パス</param>
    public void SetCharaIcon(string imagePath, int titleId)
    {
        // 背景画像
        this.charaIcon.AddComponent<LazyLoadTexture>().SetUrl(imagePath, (Texture2D texture) =>
        {
            charaIcon.transform.Find("Loading").gameObject.SetActive(false);
            UITexture icon = charaIcon.transform.Find("Texture").GetComponent<UITexture>();
            icon.mainTexture = texture;
            icon.alpha = 0.0f;
            charaIcon.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });

        // store_title.png作品ロゴ
        StartCoroutine(CommonWebRequest.Texture(MasterDao.MTitleDao.GetDto(titleId).ImgUrl,
            (Texture2D texture) =>
            {
                charaIcon.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
            }, 0, 0));

        // The icon is shown right away, so the loading indicator is visible until the texture
        // callback runs.
        charaIcon.SetActive(true);
    }

    /// <summary>
    /// クローゼット画像表示
    /// </summary>
    /// <param name="imagePath">画像パス</param>
    /// <param name="closetIconObject">背景画像</param>
    public void SetClosetIcon(string imagePath, GameObject closetIconObject)
	{
        // クローゼット画像
        closetIconObject.AddComponent<LazyLoadTexture>().SetUrl(imagePath, (Texture2D texture) =>
        {
            closetIconObject.transform.Find("Loading").gameObject.SetActive(false);
            UITexture icon = closetIconObject.transform.Find("Texture").GetComponent<UITexture>();
            icon.mainTexture = texture;
            icon.alpha = 0.0f;
            closetIconObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });

        closetIconObject.SetActive(true);
    }

    /// <summary>
    /// 交換ボタン　クローゼット交換処理
    /// </summary>
    private void OnExchangeClosetButton(int getItemId)
    {
        // Closes this popup before the exchange popup opens, so the follow-up popups replace it.
        OnCloseButton();
        GameObject message = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"), () =>
        {
            // 単品購入
            if (mBundleId == 0 || SessionData.Get<bool>(SessionDataKey.MYROOM_CLOSET_OPEN_FLAG, false))
            {
                CommonPopupManager.ClosePopup();
            }

            // 着せ替えタブ
            if (itemType == ITEM_TYPE_CHARA)
            {
                // Character exchanges always return to the character list, shown with the current
                // My Room status.
                GameObject myRoomCharaListPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCharaListPopup"), null);

                myRoomCharaListPopup.GetComponent<MyRoomCharaListPopup>().ShowMyRoomCharaListPopup(MyRoomDao.MyRoomStatus);
            }
            else if(itemType == ITEM_TYPE_CLOSET)
            {
                // 単品購入
                if (mBundleId == 0 || SessionData.Get<bool>(SessionDataKey.MYROOM_CLOSET_OPEN_FLAG, false))
                {
                    // The flag is cleared so that the next exchange, for example one with
                    // mBundleId 5 and no flag, follows the bundle branch instead.
                    SessionData.Delete(SessionDataKey.MYROOM_CLOSET_OPEN_FLAG);

                    GameObject myRoomClosetPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomClosetPopup"), null);

                    myRoomClosetPopup.GetComponent<MyRoomClosetPopup>().ShowClosetPopup(0, MyRoomClosetPopup.TAB.DEFAULT);
                }
                else
                {
                    // Bundle case, such as mBundleId 5 with the flag unset: the top popup stays
                    // open and the detail popup for bundle 5 opens on top of it.
                    GameObject bundleDetailPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BundleDetailPopup"), () => {});
                    bundleDetailPopup.GetComponent<BundleDetailPopup>().ShowBundleDetailPopup(mBundleId);
                }
            }
        });

        // The id given to SetOnClickEvent arrives here as the item to exchange. The second
        // argument is always 0 at this call.
        message.GetComponent<ExchangePopup>().ShowPopupExchangeItem(getItemId, 0);
    }

    /// <summary>
    /// 交換ボタン　バンドル詳細
    /// </summary>
    private void OnBundlePopupButton(int bundleId)
    {
        OnCloseButton();
        GameObject bundleDetailPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BundleDetailPopup"), () =>{});
        bundleDetailPopup.GetComponent<BundleDetailPopup>().ShowBundleDetailPopup(bundleId);
    }

    /// <summary>
    /// ボタンのクリック処理設定
    /// </summary>
    /// <param name="getItemId">交換時に受け取るアイテムのId</param>
    private void SetOnClickEvent(int getItemId)
	{
        // 交換ボタン
        EventDelegate eventDelegate = new EventDelegate(this, "OnExchangeClosetButton");
        // NGUI resolves the method by name, and parameters[0] is its single int argument, so the
        // clicked item id is fixed at bind time.
        eventDelegate.parameters[0].value = getItemId;
        UIEventTrigger trigger = scrollPanel.Find("ExchangeButton").GetComponent<UIEventTrigger>();
        trigger.onClick.Add(eventDelegate);

        // 中身確認ボタンのクリックイベント
        EventDelegate eventDelegate2 = new EventDelegate(this, "OnBundlePopupButton");
        // The bundle id is copied at bind time, so it must already be set when SetItemBaseLayout
        // is called.
        eventDelegate2.parameters[0].value = this.mBundleId;
        UIEventTrigger trigger2 = scrollPanel.Find("ExchangeBundleButton").GetComponent<UIEventTrigger>();
        trigger2.onClick.Add(eventDelegate2);

        // Without a bundle the bundle button is hidden and the exchange button is centered at x 0.
        // With a bundle the two buttons sit side by side at x -80 and 80.
        if (this.mBundleId == 0)
        {
            trigger2.gameObject.SetActive(false);

            var lp1 = trigger.gameObject.transform.localPosition;
            lp1.x = 0;
            trigger.gameObject.transform.localPosition = lp1;
        } else
        {
            trigger2.gameObject.SetActive(true);

            var lp1 = trigger.gameObject.transform.localPosition;
            lp1.x = -80;
            trigger.gameObject.transform.localPosition = lp1;

            var lp2 = trigger2.gameObject.transform.localPosition;
            lp2.x = 80;
            trigger2.gameObject.transform.localPosition = lp2;
        }
	}

	/// <summary>
	/// 閉じるボタンクリックイベント
	/// </summary>
	public void OnCloseButton()
	{
		// Closes the popup on top of CommonPopupManager's stack. The exchange handlers call this
		// to dismiss this popup as well.
		CommonPopupManager.ClosePopup();
	}
}

/*
 * Shows a confirmation asking whether to buy with a coupon instead of gems, then routes to the
 * next step based on the screen that opened it. SetLayout must be called first: it stores the
 * item, story, caller mode, list index and sale flag, and fills the labels. The yes button opens a
 * coupon list popup. The no button either closes this popup and hands the index or story to the
 * calling screen found in the scene, or opens the gem exchange popup.
 */
using UnityEngine;

/// <summary>
/// ジェムではなくクーポンを消費して購入するかの確認ポップアップ
/// </summary>
public class GstoryExchangeCouponPopup : MonoBehaviour {

	private int itemId;
	private int storyId;
	/// <summary>
	/// Holds one of the caller constants below; it picks both the coupon list prefab on yes and the
	/// caller that gets control on no.
	/// </summary>
	private int modeFlag;
    private int idx;
	private bool saleFlag;

	const int STORY_DEATIL = 0;	//!< ストーリー詳細からの呼び出し
	const int TITLELIST = 1;	//!< 称号一覧からの呼び出し
	const int SEEMORE = 2;		//!< 次回作一覧からの呼び出し
	const int NEWLIST = 3;		//!< 新登場一覧からの呼び出し
	const int SUBLIST = 4;		//!< ストーリー購入一覧からの呼び出し
    const int NEXT_STORY = 5;   //!< 次回作のストーリー詳細からの呼び出し
    const int USER_SALE = 6;   //!< セール画像押下からの呼び出し

    private StoryDetailPopup storyDetailPopup;
	private SeeMorePopup seeMorePopup;

	private StoryListContainer storyListContainer;

	private TitleMainContainer titleMainContainer;
	private TitleSubContainer titleSubContainer;

	private GstoryPopupContainer nextStoryDetailPopup;
    private StoryTimeSalePopup storyTimeSalePopup;
	/// <summary>
	/// データの設定
	/// </summary>
	/// <param name="Id">Identifier.</param>
	/// <param name="gstory">Gstory.</param>
	/// <param name="flag">Flag.</param>
	public void SetLayout(int Id, int gstory, int flag, int index, bool saleFlag_) {
		itemId = Id;
		storyId = gstory;
		modeFlag = flag;
        idx = index;
		saleFlag = saleFlag_;

		transform.Find("MessageLabel").GetComponent<UILabel>().text = Message.CouponExchangeMessage;

		transform.Find("ExchangeButton/Label").GetComponent<UILabel>().text = Message.Yes;
		transform.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.No;

		// The attention label is switched on only for sales; when saleFlag is false it keeps
		// whatever active state the prefab has.
		if (saleFlag) {
			transform.Find("AttentionLabel").gameObject.SetActive(true);

			// Story-detail callers take the pre-sale price from StoryDetailDao's current story
			// info. Every other mode reads the master record for storyId, so mode 5 uses
			// SaleBeforeExchangePoint.
			if (modeFlag == STORY_DEATIL) {
				transform.Find("AttentionLabel").GetComponent<UILabel>().text = string.Format(Message.CouponAttentionMessage, StoryDetailDao.GStoryinfo.SaleBeforePoint);

			} else {
				transform.Find("AttentionLabel").GetComponent<UILabel>().text = string.Format(Message.CouponAttentionMessage, MasterDao.MGstoryDao.GetDto(storyId).SaleBeforeExchangePoint);
			}
		}
	}

	/// <summary>
	/// クーポン一覧表示
	/// </summary>
	public void OnTapExchangeButton() {
		// Only next-story callers get CouponNextStoryListPopup, which receives just itemId; every
		// other mode passes item, story and mode.
		if (modeFlag == NEXT_STORY) {
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CouponNextStoryListPopup"), () => CommonPopupManager.ClosePopup()).GetComponent<CouponNextStoryListPopup>().SetLayout(itemId);

		} else {
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CouponStoryListPopup"), () => CommonPopupManager.ClosePopup()).GetComponent<CouponStoryListPopup>().SetLayout(itemId, storyId, modeFlag);
		}
	}

	public void OnTapCloseButton() {

		// Modes 1, 2, 3, 4 and 6 close this popup and then locate their caller with
		// FindObjectOfType, so that object must exist in the scene. Modes 0 and 5 instead open
		// GstoryExchangePopup for storyId, and an unmatched mode does nothing.
		if (modeFlag == SEEMORE) {
            CommonPopupManager.ClosePopup();

			seeMorePopup = FindObjectOfType<SeeMorePopup>();
			seeMorePopup.SetPurchase(idx, storyId);

		} else if (modeFlag == NEWLIST) {
            CommonPopupManager.ClosePopup();

			storyListContainer = FindObjectOfType<StoryListContainer>();
			storyListContainer.SetExchange(idx, storyId);

		} else if (modeFlag == TITLELIST) {
            CommonPopupManager.ClosePopup();

			titleMainContainer = FindObjectOfType<TitleMainContainer>();
			titleMainContainer.SetPurchaseButton(idx);

		} else if (modeFlag == SUBLIST) {
            CommonPopupManager.ClosePopup();

			titleSubContainer = FindObjectOfType<TitleSubContainer>();
			titleSubContainer.SetPurchaseButton(idx);

		} else if (modeFlag == STORY_DEATIL) {
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangePopup"), () => CommonPopupManager.ClosePopup()).GetComponent<GstoryExchangePopup>().SetData(storyId);

		} else if (modeFlag == NEXT_STORY) {
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangePopup"), () => CommonPopupManager.ClosePopup()).GetComponent<GstoryExchangePopup>().SetData(storyId);

		} else if (modeFlag == USER_SALE) {
            CommonPopupManager.ClosePopup();

			storyTimeSalePopup = FindObjectOfType<StoryTimeSalePopup>();
			storyTimeSalePopup.OnExchangePopup(itemId);
		}
	}
}

/*
 * Shows the user's point and heart balances as total, charged and free amounts, read from UserDao
 * once when the object wakes. Awake finds each label by its child path, fills it with text, and
 * hides the invalid rows; OnCloseButton closes the popup through CommonPopupManager.
 */
using UnityEngine;

/// <summary>
///   ショップ詳細ポップアップ
/// </summary>
public class ShopDetailPopup : MonoBehaviour {
	// ラベル
	UILabel pointLabel					= null;							// ポイント
	UILabel chargePointLabel			= null;							// チャージポイント
	UILabel freePointLabel				= null;							// フリーポイント
	UILabel invalidPointLabel			= null;							// 無効化ポイント
	UILabel heartLabel					= null;							// ハート
	UILabel chargeHeartLabel			= null;							// チャージハート
	UILabel freeHeartLabel				= null;							// フリーハート
	UILabel invalidHeartLabel			= null;							// 無効化ハート

	const string dateFormat				= "yy/M/d";						// 日付フォーマット

	/// <summary>
	///   初期
	/// </summary>
	void Awake() {
		// コンポーネントを取得
		pointLabel						= transform.Find("Point/RemainLabel/Point").GetComponent<UILabel>();
		// Every Find path must exist under this object, or Find returns null and the GetComponent
		// call throws.
		chargePointLabel				= transform.Find("Point/ChargeLabel/ChargePoint").GetComponent<UILabel>();
		freePointLabel					= transform.Find("Point/FreeLabel/FreePoint").GetComponent<UILabel>();
		invalidPointLabel				= transform.Find("Point/InvalidLabel/InvalidPoint").GetComponent<UILabel>();
		heartLabel						= transform.Find("Heart/RemainLabel/Heart").GetComponent<UILabel>();
		chargeHeartLabel				= transform.Find("Heart/ChargeLabel/ChargeHeart").GetComponent<UILabel>();
		freeHeartLabel					= transform.Find("Heart/FreeLabel/FreeHeart").GetComponent<UILabel>();
		invalidHeartLabel				= transform.Find("Heart/InvalidLabel/InvalidHeart").GetComponent<UILabel>();
		
		// ポイントとハート
		pointLabel.text					= string.Format(Message.ShopPt, UserDao.TotalPoint);
		chargePointLabel.text			= string.Format(Message.ShopPt, UserDao.ChargePoint);
		freePointLabel.text				= string.Format(Message.ShopPt, UserDao.FreePoint);
		// Deactivating the parent row also hides the invalid-point label inside it, which is never
		// given text.
		transform.Find("Point/InvalidLabel").gameObject.SetActive(false);

		// Hearts are the number joined to a unit string, not formatted through a pattern like
		// points.
		heartLabel.text					= UserDao.Heart + Message.HeartUnit;
		chargeHeartLabel.text			= UserDao.ChargeHeart + Message.HeartUnit;
		freeHeartLabel.text				= UserDao.FreeHeart + Message.HeartUnit;
		transform.Find("Heart/InvalidLabel").gameObject.SetActive(false);
	}

	// Update is called once per frame
	public void Update() {

	}

	/// <summary>
	///   CommonPopupを閉じるボタンを押し下げ
	/// </summary>
	public void OnCloseButton() {
		// Closing goes through the shared popup manager rather than acting on this object
		// directly.
		CommonPopupManager.ClosePopup();
	}
}

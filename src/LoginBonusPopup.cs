/*
 * Builds one stamp cell per bonus-list entry from a hidden template and marks earlier days as
 * stamped. Today's stamp is animated, and the item name and the holdings after the bonus are
 * shown.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ログインボーナスポップアップ（日ごとのスタンプと本日の獲得内容を表示する）.
/// </summary>
public class LoginBonusPopup : MonoBehaviour
{
	// スタンプセルのグリッド
	[SerializeField]
	private UIGrid mCellGrid;
	// スタンプセルの元
	[SerializeField]
	private LoginBonusStampCell mCellBase;
	// 獲得アイテム名
	[SerializeField]
	private UILabel mItemLabel;
	// 所持ポイント
	[SerializeField]
	private UILabel mPointLabel;
	// 所持ハート
	[SerializeField]
	private UILabel mHeartLabel;

	/// <summary>
	/// 表示データを設定する. point/heart は受け取り前の所持数.
	/// </summary>
	public void SetData(LoginBonusDto dto, int point, int heart)
	{
		GetLoginBonusInfoDto info = dto.GetLoginBonusInfo;
		mCellBase.gameObject.SetActive(false);
		LoginBonusStampCell todayCell = null;
		foreach (KeyValuePair<int, LoginBonusTypeDto> pair in dto.LoginBonusList) {
			GameObject cellObject = NGUITools.AddChild(mCellGrid.gameObject, mCellBase.gameObject);
			cellObject.name = pair.Key.ToString("00");
			cellObject.SetActive(true);
			LoginBonusStampCell cell = cellObject.GetComponent<LoginBonusStampCell>();
			// 本日分はアニメーションで押す
			cell.Init(pair.Value.BonusType, pair.Key, pair.Key < info.GetLoginCount);
			if (pair.Key == info.GetLoginCount) {
				todayCell = cell;
			}
		}
		mCellGrid.Reposition();
		if (todayCell != null) {
			todayCell.PlayStampAnimation();
		}

		mItemLabel.text = info.ItemName;
		// Shows the totals after today's bonus, for example point 10 with AddPoint 5 shows 15.
		mPointLabel.text = (point + info.AddPoint).ToString();
		mHeartLabel.text = (heart + info.AddHeart).ToString();
	}

	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}
}

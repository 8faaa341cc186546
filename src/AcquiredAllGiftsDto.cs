/*
 * Holds the counts returned by the gift-receive API. SetAcquiredAllGiftsDto fills the fields one
 * key at a time and the getters read them back. Any field never set stays 0, which for the status
 * means failure.
 */
using System;

/// <summary>
/// stock_receive_api.phpの実行時にサーバから返却されたリストを保持しておくDtoクラス.
/// </summary>
public class AcquiredAllGiftsDto {
	// ステータス 0：データ取得失敗時(デフォルト) 1：一部でもギフト取得成功時 2：全て取得成功時
	private int giftsAcquiredStatus;
	// 取得pt数
	private int acquiredPointsCount;
	// 取得ハート数
	private int acquiredHeartsCount;
	// 付与する全pt数
	private int totalPointsCount;
	// 付与する全ハート数
	private int totalHeartsCount;

	public AcquiredAllGiftsDto() {
	}

	public int GiftsAcquiredStatus {
		get {
			return this.giftsAcquiredStatus;
		}
	}

	public int AcquiredPointsCount {
		get {
			return this.acquiredPointsCount;
		}
	}

	public int AcquiredHeartsCount {
		get {
			return this.acquiredHeartsCount;
		}
	}

	public int TotalPointsCount {
		get {
			return this.totalPointsCount;
		}
	}

	public int TotalHeartsCount {
		get {
			return this.totalHeartsCount;
		}
	}

	/// <summary>
	/// An empty key, a null value or an unknown key leaves the object unchanged, so values already
	/// set from earlier keys are kept.
	/// </summary>
	public void SetAcquiredAllGiftsDto(string key, object value) {
		if (string.IsNullOrEmpty(key)) {
			return;
		}

		if (value != null) {
			switch (key) {
				case "gifts_acquired_status":
					// Convert.ToInt32 accepts any numeric type a JSON parser returns; for example,
					// a long 2 becomes 2. A non-numeric string throws FormatException and an
					// out-of-range number throws OverflowException.
					this.giftsAcquiredStatus = System.Convert.ToInt32(value);
					break;
				case "acquired_points_count":
					this.acquiredPointsCount = System.Convert.ToInt32(value);
					break;
				case "acquired_hearts_count":
					this.acquiredHeartsCount = System.Convert.ToInt32(value);
					break;
				case "total_points_count":
					this.totalPointsCount = System.Convert.ToInt32(value);
					break;
				case "total_hearts_count":
					this.totalHeartsCount = System.Convert.ToInt32(value);
					break;
				default:
					break;
           	}
       }
	}
}

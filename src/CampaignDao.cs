/*
 * Loads the campaign list for one title from /api/get_campaign_api.php and builds three filtered
 * views from it. Using parses each campaign_list entry into a CampaignDto. CreateList then sorts
 * them into current (enabled and not loto), history (released) and loto lists, and one campaign
 * can appear in more than one list. isDone and mTitleId let a repeated call for the same title
 * skip the request, and Reset clears both so the next call fetches again. All of this state is
 * static and shared by every caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// get_campaign_api通信用Dao
/// </summary>
public class CampaignDao {

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CampaignDao() {
	}

	private static IList<CampaignDto> campaignList = new List<CampaignDto>();

	public static IList<CampaignDto> CampaignList {
		get {
			init();
			return campaignList;
		}
	}

	/// <summary>
	/// 現在開催中キャンペーンリスト
	/// enableflag==1 かつ lotoflag==0
	/// 演出のため、一度だけリストを生成する
	/// </summary>
	public static IList<CampaignDto> CampaignCurrentList {
		get {
			init();
			return campaignCurrentList;
		}
	}

	/// <summary>
	/// キャンペーン履歴リスト
	/// releaseflag==1
	/// 演出のため、一度だけリストを生成する
	/// </summary>
	public static IList<CampaignDto> CampaignHistoryList {
        get {
			init();
            return campaignHistoryList;
        }
    }

	/// <summary>
	/// ロト専用
	/// </summary>
	public static IList<CampaignDto> CampaignLotoList {
        get {
			init();
            return campaignLotoList;
        }
    }

	/// <summary>
	/// 演出キャンペーンリストを生成
	/// </summary>
	private static void CreateList() {
		// Each view is built as a new list rather than cleared, so a list reference a caller took
		// earlier keeps its old contents.
		campaignCurrentList = new List<CampaignDto>();
		campaignHistoryList = new List<CampaignDto>();
		campaignLotoList = new List<CampaignDto>();
		foreach(CampaignDto dto in campaignList) {
            // The three checks are independent. Example: a campaign with EnableFlag 1, LotoFlag 1
            // and ReleaseFlag 1 goes into history and loto but not into current.
            if(dto.EnableFlag == 1 && dto.LotoFlag == 0) {
                campaignCurrentList.Add(dto);
            }
            if(dto.ReleaseFlag == 1) {
                campaignHistoryList.Add(dto);
            }
            if(dto.LotoFlag == 1) {
                campaignLotoList.Add(dto);
            }
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private static void init() {
		// 初回呼び出し時はリストを初期化
		if(campaignList == null) {
			campaignList = new List<CampaignDto>();
			CreateList();
		}
	}

	/// <summary>
	/// 通信用のヘルパー
	/// </summary>
	/// <returns>The using.</returns>
	/// <param name="titleId">Title identifier.</param>
	public static IEnumerator Using(int titleId, bool lotoDisplay) {
		// 前回のデータが残っている場合はデータを再利用する
		if(isDone && mTitleId == titleId) yield break;
		mTitleId = titleId;

		// 通信パラメータを設定
		Dictionary<string, object> param = new Dictionary<string, object>();
		// titleId
		param.Add("title_id", titleId);
		param.Add("loto_display", lotoDisplay);
		// 回答
		string responseData = string.Empty;

		// 通信コルーチン開始
		IEnumerator process = CommonWebRequest.Api(
			"/api/get_campaign_api.php",
			param,
			delegate(string response) {
				responseData = response;
			}
		);
		while (process.MoveNext()) {
			yield return null;
		}
		
		// データが取れなかった場合はエラー
		if (string.IsNullOrEmpty(responseData)) {
			Debug.LogError ("通信処理のレスポンスデータが取れていないためエラー");
			// isDone is set on this path too, so a later call with the same titleId skips the
			// request and keeps the lists it had before.
			isDone = true;
			// Closes whatever popup is open before the error popup is shown.
			CommonPopupManager.ClosePopup();
			ShowErrorPopup(Message.ApiErrorUnknown);
			yield break;
		}

		// サーバからのレスポンスデータをDictionaryにしておく
		IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		// 取得したデータを内部に保持する
		try {
			foreach(var pair in responseDataDic) {
				if (pair.Key == "campaign_list" && pair.Value != null) {
					// This local name hides the static field, which is why the static one is
					// written through CampaignDao.campaignList below.
					IList campaignList = pair.Value as IList;
					
					//データをクラス型変数に格納
					CampaignDao.campaignList = new List<CampaignDto>(campaignList.Count);
					foreach(IDictionary<string, object> data in campaignList) {
						// CampaignDto reads every key with the indexer, so a missing key throws
						// KeyNotFoundException, which the catch below handles.
						CampaignDao.campaignList.Add(new CampaignDto(data));
					}
					//リスト生成
					CreateList();
				}
			}
			// Reached only when no KeyNotFoundException was thrown. After a catch, isDone keeps
			// its earlier value.
			isDone = true;
		} catch (KeyNotFoundException e) {
			Debug.LogError("キャンペーンデータ取得失敗（インターフェースが異なる）");
			Debug.LogError(e.StackTrace);
		}
	}

	/// <summary>
	/// エラーポップアップを表示
	/// </summary>
	/// <param name="message">メッセージ</param>
	private static void ShowErrorPopup(string message) {
		MessagePopup.Format format = new MessagePopup.Format();
		format.SetButton(Message.OK, delegate{
			CommonPopupManager.ClosePopup();
		});
		CommonPopupManager.ShowSmallPopupMessage( message, null, 40, format, false);
	}

	/// <summary>
	/// リセット処理</br>
	/// 再起動せずにBundleSelectGalaryシーンからグーグルチケットシーンへ遷移すると初期化されていない状態なので、リセットを実施可能なように実装
	/// </summary>
	public static void Reset() {
		// Clearing isDone and mTitleId together makes the next Using call fetch again, even for
		// the same title.
		isDone = false;
		mTitleId = 0;
		campaignList.Clear();
		campaignCurrentList.Clear();
		campaignHistoryList.Clear();
	}

	// 通信完了済みかどうか
	private static bool isDone = false;
	/// <summary>
	/// Title id of the last request; Using compares it, together with isDone, to decide whether to
	/// reuse the stored data.
	/// </summary>
	public static int mTitleId = 0;

	private static IList<CampaignDto> campaignCurrentList = new List<CampaignDto>();
	private static IList<CampaignDto> campaignHistoryList = new List<CampaignDto>();
	private static IList<CampaignDto> campaignLotoList = new List<CampaignDto>();
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 広告再生
/// </summary>
public class IronSourceManager : MonoBehaviour
{
	/// <summary>
	/// Declared states; nothing shown here sets or reads them.
	/// </summary>
	public enum REWARD_STATUS
	{
		NONE,
		OPEND,
		REWARDED,
		CLOSED,
		FAILED
	};

	public enum REWARD_TYPE
	{
		NONE = 0,
		ROULETTE = 1,
		STORY = 2,
		CHAPTER = 3,
		CANDY = 4,
	};

	/// <summary>
	/// リワード配布用APPトークン
	/// </summary>
	public static string rewardSendAppToken = "YOUR_IRONSOURCE_APP_KEY";

	/// <summary>
	/// Each setter replaces the previous handler rather than adding to it, so only the most recent
	/// screen's callback ever fires.
	/// </summary>
	private event System.Action closedCallback; //! リワード広告クローズイベントコールバック
	private event System.Action endedCallback; //!リワード広告再生完了イベントコールバック
	private event System.Action rewardedCallback; //!リワード広告報酬獲得イベントコールバック
	private event System.Action showFailedCallback; //!リワード広告表示失敗イベントコールバック
	private int rewaredRouletteId; //!報酬獲得ルーレットID
	private int rewaredCharaId; //!報酬獲得キャラID
	private int rewaredExchangeItemId; //!報酬獲得交換アイテムID
	private const int REWARD_PLAY_FLAG_START = 0; //! 報酬再生フラグ:開始時
	private const int REWARD_PLAY_FLAG_END = 1; //! 報酬再生フラグ:終了時
	private static IronSourceManager _Instance; //! シングルトンインスタンス

	// シングルトンインスタンスを返す
	public static IronSourceManager Singleton()
	{
		// The instance is looked up in the scene once and then cached; the method returns null if
		// no IronSourceManager exists.
		if( _Instance == null )
		{
			_Instance = FindObjectOfType<IronSourceManager>();
		}

		return _Instance;
	}

	///
	/// 広告用SDK初期化
	///
	private void Awake()
	{
		IronSource.Agent.init( rewardSendAppToken );
	}

	/// アプリケーションのフラグ状態のハンドリング
	void OnApplicationPause(bool isPaused)
	{
		IronSource.Agent.onApplicationPause(isPaused);
	}

	/// <summary>
	/// Subscriptions are made in Start and never removed, so a second manager in the scene would
	/// receive every event as well.
	/// </summary>
	private void Start()
	{
		// このイベントハンドラは、リワードビデオが開かれるタイミングで呼び出されます。
		IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
		// このイベントハンドラは、リワードビデオが閉じたタイミングで呼び出されます。
		IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
		// このイベントハンドラは、リワードビデオの到着状態の変更時に呼び出されます。
		// 到着状態 = false の時、リワードビデオを表示することができません。
		IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
		// このイベントハンドラは、リワードビデオの再生を開始した時に呼び出されます。
		IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
		// このイベントハンドラは、リワードビデオの再生が終了した時に呼びされます。
		IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
		// このイベントハンドラは、ユーザーがリワードビデオを見た時に呼ばれます。
		IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
		// このイベントハンドラは、リワードビデオの表示に失敗した時に呼ばれます。
		IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
	}

	/// <summary>
	/// リワード広告のコールバックを設定する
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetClosedCallback( System.Action callback )
	{
		closedCallback = callback;
	}

	/// <summary>
	/// リワード広告の完了時のコールバックを設定する
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetEndedCallback( System.Action callback )
	{
		endedCallback = callback;
	}

	/// <summary>
	/// リワード広告の報酬獲得時のコールバックを設定する
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetRewardedCallback( System.Action callback )
	{
		rewardedCallback = callback;
	}

	/// <summary>
	/// リワード広告の表示失敗時のコールバックを設定する
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetShowFailedCallback( System.Action callback )
	{
		showFailedCallback = callback;
	}

	//------------------------Rewarded Video API Events-------------------------------------

	//Invoked when the RewardedVideo ad view has opened.
	void RewardedVideoAdOpenedEvent()
	{

	}

	//Invoked when the RewardedVideo ad view is about to be closed.
	void RewardedVideoAdClosedEvent()
	{
		if(closedCallback != null)
		{
			closedCallback.Invoke();
		}
	}

	//Invoked when there is a change in the ad availability status.
	//@param - available - value will change to true when rewarded videos are available. 
	//Value will change to false when no videos are available.
	void RewardedVideoAvailabilityChangedEvent(bool available)
	{
		// リワードビデオ到着状態を更新
		SessionData.Set(SessionDataKey.REWARDED_VIDEO_AVAILABLED_FLAG, available);
	}

	//Invoked when the user starts playing the reward-based ad unit.
	void RewardedVideoAdStartedEvent()
	{

	}

	//Invoked when the user finish playing the reward-based ad unit.
	void RewardedVideoAdEndedEvent()
	{
		if(endedCallback != null)
		{
			endedCallback.Invoke();
		}
	}

	//Invoked when the user completed the video and should be rewarded. 
	//@param - placement - placement object which contains the reward data
	void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
	{
		if(rewardedCallback != null)
		{
			rewardedCallback.Invoke();
		}
	}

	//Invoked when the ad failed to show.
	//@param - error - contains information about the failure.
	void RewardedVideoAdShowFailedEvent(IronSourceError error)
	{
		if(showFailedCallback != null)
		{
			showFailedCallback.Invoke();
		}
	}

	/// <summary>
	/// 報酬獲得
	/// </summary>
	/// <param name="type">Type.</param>
	public void TapShowReward( int type = (int)REWARD_TYPE.NONE, int exchangeItemId = 0 )
	{
		// 報酬情報をリセット
        rewaredRouletteId = 0;
        // The IDs are cleared before the availability check so a refused request does not keep the
        // IDs from an earlier play.
        rewaredCharaId = 0;
		rewaredExchangeItemId = 0;

		var available = SessionData.Get<bool>(SessionDataKey.REWARDED_VIDEO_AVAILABLED_FLAG, false);
		bool canShowAds = IronSource.Agent.isRewardedVideoAvailable();
		
		// リワードビデオ到着どちらも見れない場合終了
		if(type == (int)REWARD_TYPE.NONE || (available == false && canShowAds == false))
		{
			CommonWebRequest.GetLoadingPanel().Invisibul();
			CommonPopupManager.ShowSmallPopupMessage (Message.RewardVideoNoMassage, () => {
				CommonPopupManager.ClosePopup ();
			},color:"[0e1438]");
			return;
		}

		StartCoroutine(PlayTask(type, exchangeItemId));
	}

	IEnumerator PlayTask(int type, int exchangeItemId)
	{
		// 広告再生開始
		rewaredRouletteId = type == (int)REWARD_TYPE.ROULETTE ? RouletteDao.RouletteId : 0;
		rewaredCharaId = type == (int)REWARD_TYPE.CANDY ? MyRoomDao.CharaId : 0;
		rewaredExchangeItemId = type == (int)REWARD_TYPE.STORY ? exchangeItemId : 0;

		Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("reward_type", type);
        sendDic.Add("play_flag", REWARD_PLAY_FLAG_START);
        sendDic.Add("m_roulette_id", rewaredRouletteId);
        sendDic.Add("m_exchange_item_id", rewaredExchangeItemId);
        sendDic.Add("m_chara_id", rewaredCharaId);
        // Waits for the start report to the server before the video is shown, so the server learns
        // what the reward is for before any reward event arrives.
        yield return StartCoroutine(RewardPlayDao.PlayReward(sendDic));
		// 再生
		CommonWebRequest.GetLoadingPanel().Invisibul();
		// The ad is shown only after the server request finishes, with the reward type number
		// passed as the placement name, for example "2" for STORY.
		IronSource.Agent.showRewardedVideo(type.ToString());
	}
}

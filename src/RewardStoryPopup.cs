/*
 * Offers a rewarded video that unlocks an exchange item's story, then records the reward on the
 * server and starts the story. ShowPopupRewardReleaseItemTypeStory stores its arguments and picks
 * a display mode. ShowTask then fetches the item name, registers the IronSourceManager callbacks
 * and shows one of the two containers. The callbacks only write rewardStatus, and Update polls
 * that field each frame. On CLOSED, Update registers the reward through RewardPlayDao, and
 * RegistRewardStory then launches the story scene. On FAILED, it closes the popup and shows a
 * no-video message.
 */
using ScriptEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class RewardStoryPopup : MonoBehaviour
{
	/// <summary>
	/// PLAY shows the offer to watch a video, and NOMOVIE shows only a message with a close button.
	/// </summary>
	public enum DISPLAY_MODE
	{
		PLAY = 0,
		NOMOVIE = 1
	}

	[SerializeField]
	private GameObject backGroundObject;

	[SerializeField]
	private GameObject mPlayRewardContainer;

	[SerializeField]
	private GameObject mMessageContainer;

	[SerializeField]
	private GameObject mPlayRewardButton;

	private const string PARAM_KEY_NAME_EXCHANGE_ITEM_ID = "m_exchange_item_id";

	private DISPLAY_MODE mDisplayMode;

	private const int FLAG_OFF = 0;

	private const int FLAG_ON = 1;

	private int mRewardEnablePlayFlag;

	private int mRewardPlayType;

	private int mPlayFlag;

	private int mRouletteId;

	private int mExchangeItemId;

	private int mScenarioId;

	private bool loadSuceeseFlag;

	private bool loadErrorFlag;

	private string mItemName = string.Empty;

	private PlaySetting.E_PlayMode storyPlayMode = PlaySetting.E_PlayMode.normal;

	public const int REWARD_TYPE_ROULETTE = 1;

	public const int REWARD_TYPE_STORY_CHAPTER = 2;

	public const int REWARD_TYPE_CHAPTER = 3;

	public const int REWARD_PLAY_FLAG_START = 0;

	public const int REWARD_PLAY_FLAG_END = 1;

	private IronSourceManager.REWARD_STATUS rewardStatus;

	private void Awake()
	{
		mPlayRewardButton.transform.Find("Label").GetComponent<UILabel>().text = Message.Yes;
		mPlayRewardContainer.transform.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;
		mMessageContainer.transform.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;
	}

	private void Start()
	{
	}

	private void Update()
	{
		// Each status is reset to NONE before it is acted on, so one callback is handled only once
		// even though Update runs every frame.
		if (IronSourceManager.REWARD_STATUS.NONE != rewardStatus)
		{
			switch (rewardStatus)
			{
			case IronSourceManager.REWARD_STATUS.CLOSED:
				rewardStatus = IronSourceManager.REWARD_STATUS.NONE;
				// The flag is forced to 1, so after registration RegistRewardStory always starts
				// the story, whatever playFlag the caller passed in.
				mPlayFlag = 1;
				RewardRegist();
				AdjustSettings.TrackEventReward();
				break;
			case IronSourceManager.REWARD_STATUS.FAILED:
				rewardStatus = IronSourceManager.REWARD_STATUS.NONE;
				// The error flag is handled by the block below in this same Update call. That
				// block hides the loading panel that OnPlayRewardButton showed, closes popups and
				// shows the no-video message.
				loadErrorFlag = true;
				OnCloseButton();
				break;
			}
		}
		if (loadErrorFlag)
		{
			loadErrorFlag = false;
			CommonWebRequest.GetLoadingPanel().Invisibul();
			CommonPopupManager.ClosePopup();
			CommonPopupManager.ShowSmallPopupMessage(Message.RewardVideoNoMassage);
		}
	}

	public void ShowPopupRewardReleaseItemTypeStory(int rewardEnablePlayFlag, int rewardPlayType, int playFlag, int exchangeItemId, int scenarioId = 0, PlaySetting.E_PlayMode playMode = PlaySetting.E_PlayMode.normal)
	{
		mRewardEnablePlayFlag = rewardEnablePlayFlag;
		mRewardPlayType = rewardPlayType;
		mPlayFlag = playFlag;
		mExchangeItemId = exchangeItemId;
		mScenarioId = scenarioId;
		storyPlayMode = playMode;
		// Only the value 1 selects PLAY; any other value, 0 included, selects NOMOVIE.
		if (mRewardEnablePlayFlag == 1)
		{
			mDisplayMode = DISPLAY_MODE.PLAY;
		}
		else
		{
			mDisplayMode = DISPLAY_MODE.NOMOVIE;
		}
		StartCoroutine(ShowTask());
	}

	private IEnumerator ShowTask()
	{
		// The item name must be known before SetDisplay, because the PLAY message text is
		// formatted with mItemName.
		yield return StartCoroutine(GetExchangeItemInfo());
		SetRewardCallback();
		SetDisplay();
	}

	public void SetRewardCallback()
	{
		IronSourceManager.Singleton().SetClosedCallback(delegate
		{
			rewardStatus = IronSourceManager.REWARD_STATUS.CLOSED;
		});
		IronSourceManager.Singleton().SetShowFailedCallback(delegate
		{
			rewardStatus = IronSourceManager.REWARD_STATUS.FAILED;
		});
	}

	private IEnumerator GetExchangeItemInfo()
	{
		string responseData = string.Empty;
		IDictionary<string, object> post = new Dictionary<string, object>();
		post.Add("m_exchange_item_id", mExchangeItemId);
		IEnumerator process = CommonWebRequest.Api("/api/get_exchange_item_api.php", post, delegate(string response)
		{
			responseData = response;
		});
		// The request enumerator is stepped by hand, yielding one frame per step, and the callback
		// stores the raw response text in responseData.
		while (process.MoveNext())
		{
			yield return null;
		}
		// The response must decode to an object holding a string under "item_name". If the key is
		// missing, the Dictionary indexer throws KeyNotFoundException.
		IDictionary<string, object> responseDataMap = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		mItemName = (string)responseDataMap["item_name"];
	}

	private void SetDisplay()
	{
		// Both containers are hidden first so that exactly one is visible after the switch.
		mPlayRewardContainer.SetActive(false);
		mMessageContainer.SetActive(false);
		switch (mDisplayMode)
		{
		case DISPLAY_MODE.PLAY:
			mPlayRewardContainer.transform.Find("MessageLabel").GetComponent<UILabel>().text = string.Format(Message.RewardStoryPopupPlayInfo, mItemName);
			SetTweenVisible(mPlayRewardContainer);
			mPlayRewardContainer.SetActive(true);
			break;
		case DISPLAY_MODE.NOMOVIE:
			mMessageContainer.transform.Find("MessageLabel").GetComponent<UILabel>().text = Message.RewardStoryPopupNoPlayMovie;
			SetTweenVisible(mMessageContainer);
			mMessageContainer.SetActive(true);
			break;
		}
	}

	public void OnPlayRewardButton()
	{
		CommonWebRequest.GetLoadingPanel().Visible(700);
		IronSourceManager.Singleton().TapShowReward(2, mExchangeItemId);
	}

	public void RewardRegist()
	{
		StartCoroutine(RegistRewardStory());
	}

	private IEnumerator RegistRewardStory()
	{
		Dictionary<string, object> sendDic = new Dictionary<string, object>();
		sendDic.Add("reward_type", mRewardPlayType);
		// play_flag is sent as a literal 1, independent of the mPlayFlag field.
		sendDic.Add("play_flag", 1);
		sendDic.Add("m_exchange_item_id", mExchangeItemId);
		// The story starts only after the server call has finished, so the reward is registered
		// before the scene changes.
		yield return StartCoroutine(RewardPlayDao.PlayReward(sendDic));
		if (mPlayFlag == 1)
		{
			backGroundObject.SetActive(false);
			mPlayRewardContainer.SetActive(false);
			StartStory(mScenarioId);
		}
	}

	private void StartStory(int scenarioId)
	{
		InitBookshelfFlag();
		OnCloseButton();
		// The scenario id, the detail popup flag and the play mode are put into session data just
		// before the story scene load starts.
		SessionData.Set(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
		SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 1);
		SessionData.Set(SessionDataKey.PLAY_MODE, storyPlayMode);
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
	}

	private void InitBookshelfFlag()
	{
		SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);
		SessionData.Set(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, false);
	}

	private void SetTweenVisible(GameObject gameObject)
	{
		// Each call adds a new TweenAlpha that fades the object once from 0 to 1 over 0.3 seconds,
		// starting from the beginning.
		TweenAlpha tweenAlpha = gameObject.AddComponent<TweenAlpha>();
		tweenAlpha.style = UITweener.Style.Once;
		tweenAlpha.from = 0f;
		tweenAlpha.to = 1f;
		tweenAlpha.duration = 0.3f;
		tweenAlpha.ResetToBeginning();
		tweenAlpha.PlayForward();
	}

	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}
}

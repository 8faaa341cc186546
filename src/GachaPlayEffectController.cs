/*
 * Plays the gacha draw animation for the result held in GachaPlayDao.GetItemInfoList. Start calls
 * Init, which shows the loading panel, takes the first item's Rate and the list's length, and
 * shows one gather heart per drawn item. LoadTexture then fetches the first item's character and
 * performance images, hides the loading panel and calls PlayStart to fire the Start trigger and
 * start the scene. The Choose methods recolour every heart sprite and fire their trigger,
 * PlayGetAnimation picks a trigger from rate and count, and OnAniamtionFinished loads the result
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaPlayEffectController : MonoBehaviour
{
	[SerializeField]
	private Animator _gachaPlayAnimaton;

	[SerializeField]
	private HeartChooseController _pinkHeart;
	
	[SerializeField]
	private HeartChooseController _purpleHeart;

	[SerializeField]
	private HeartChooseController _redHeart;

	[SerializeField]
	private UISprite _getHeartSprite;

	[SerializeField]
	private UISprite[] _gatherHeart;

	[SerializeField]
	private UITexture _charaMaskTexture;
	
	[SerializeField]
	private UITexture _charaTexture_1;
	
	[SerializeField]
	private UITexture _charaTexture_2;

	private GetItemInfoDto _itemDto;
	
	private System.Action _onFinished;

	private bool _isRare;

	[Header("デバッグ用初期値入力")]
	[SerializeField]
	private int _itemRate;

	[SerializeField]
	private int _gachaAmount = 2;

	void Awake()
	{
		CommonSceneManager.AwakeScene(Message.GachaEventItemListSceneName, SelectedFooterButtonType.MYROOM);

		StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ScreenView, "GachaPlayEffectScene"));
	}

	void Start()
	{
		Init();
		StartCoroutine(LoadTexture());
	}

	public void PlayStart()
	{
		_gachaPlayAnimaton.SetTrigger("Start");

		StartCoroutine(CommonSceneManager.StartScene());
	}

	public void ChoosePink()
	{
		_gachaPlayAnimaton.SetTrigger("ChoosePink");
		_pinkHeart.Choose();
		_getHeartSprite.spriteName = "heart_pink";

		foreach (UISprite heart in _gatherHeart)
		{
			heart.spriteName = "heart_pink";
		}
	}

	public void ChoosePurple()
	{
		_gachaPlayAnimaton.SetTrigger("ChoosePurple");
		_purpleHeart.Choose();
		_getHeartSprite.spriteName = "heart_purple";

		foreach (UISprite heart in _gatherHeart)
		{
			heart.spriteName = "heart_purple";
		}
	}

	public void ChooseRed()
	{
		_gachaPlayAnimaton.SetTrigger("ChooseRed");
		_redHeart.Choose();
		_getHeartSprite.spriteName = "heart_red";

		foreach (UISprite heart in _gatherHeart)
		{
			heart.spriteName = "heart_red";
		}
	}

	/// <summary>
	/// Example: rate 2 with 10 items fires "GetRare_10", and rate 2 with one item fires "GetRare".
	/// Rates 3 and 4 share the UltraRare triggers. A rate outside 1–4 or an amount of 0 fires
	/// nothing.
	/// </summary>
	public void PlayGetAnimation()
	{
		switch (_itemRate)
		{
			case 1:
				if (_gachaAmount == 1)
				{
					_gachaPlayAnimaton.SetTrigger("GetNormal");
				}

		        if (_gachaAmount > 1)
                {
					_gachaPlayAnimaton.SetTrigger("GetNormal_10");
				}

				break;
			
			case 2:
				if (_gachaAmount == 1)
				{
					_gachaPlayAnimaton.SetTrigger("GetRare");
				}

				if (_gachaAmount > 1)
                {
					_gachaPlayAnimaton.SetTrigger("GetRare_10");
				}
				break;
			
			case 3:
				if (_gachaAmount == 1)
				{
					_gachaPlayAnimaton.SetTrigger("GetUltraRare");
				}

				if (_gachaAmount > 1)
                {
					_gachaPlayAnimaton.SetTrigger("GetUltraRare_10");
				}
				break;
			
			case 4:
				if (_gachaAmount == 1)
				{
					_gachaPlayAnimaton.SetTrigger("GetUltraRare");
				}

				if (_gachaAmount > 1)
                {
					_gachaPlayAnimaton.SetTrigger("GetUltraRare_10");
				}
				break;
		}
	}

	private void Init()
	{
		CommonWebRequest.GetLoadingPanel().Visible(700);

		// Needs at least one item; only the first item's rate decides the animation.
		_itemRate = GachaPlayDao.GetItemInfoList[0].Rate;
		_gachaAmount = GachaPlayDao.GetItemInfoList.Count;

		for (int i = 0; i < _gatherHeart.Length; i++)
		{
			// With 3 items and 10 hearts, only the first three hearts are active.
			_gatherHeart[i].gameObject.SetActive((i < _gachaAmount));
		}
	}

	private void OnAniamtionFinished()
	{
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventResultScene));
	}

	private IEnumerator LoadTexture()
	{
		// The two images load one after the other, and PlayStart runs only after both requests
		// finish.
		yield return StartCoroutine(CommonWebRequest.Texture(GachaPlayDao.GetItemInfoList[0].CharaImageUrl, (texture) =>
		{
			_charaMaskTexture.mainTexture = texture;
			_charaTexture_1.mainTexture = texture;
		}));

		yield return StartCoroutine(CommonWebRequest.Texture(GachaPlayDao.GetItemInfoList[0].PerformanceImageUrl, (texture) =>
		{
			_charaTexture_2.mainTexture = texture;
		}));

		CommonWebRequest.GetLoadingPanel().Invisibul();

		PlayStart();
	}     
}

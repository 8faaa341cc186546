/*
 * Shows a panel for resuming one story. SetData fills in the name, loads the story image lazily,
 * and binds the start button to OnReadStory with the story id and the user's next scenario id from
 * UserDao. OnReadStory stores the continue and special-story sessions, then loads the story scene.
 * Update looks for a downward flick by touch or mouse. PlaySwipe then fades the panel out once,
 * and when the fade ends OnCloseButton runs the stored callback and destroys the panel.
 */
using UnityEngine;

/// <summary>
/// 続きから読むパネルのクラス
/// </summary>
public class ContinueStoryPanel : MonoBehaviour
{
	//タップ開始位置
	Vector2 _tapStartPosition;
	//タップ終了位置
	Vector2 _tapEndPosition;
	//フリック時間（秒）
	float _flickTime = 0.1f;
	//フリック量
	float _flickMagnitude = 50.0f;
	//タップタイマー
	float _tapTimer;
	//アニメーション再生フラグ
	bool _animationPlayedFlag;
	//スワイプを閉じ終わった後のイベント
	System.Action _OnCloseCallback;

	/// <summary>
	/// データを反映する
	/// </summary>
	/// <param name="gstoryId">ストーリーID</param>
	/// <param name="scenarioName">シナリオ名</param>
	public void SetData(int gstoryId, string scenarioName, System.Action callback = null)
	{
		GameObject continueStoryObject = transform.Find("ContinueStory").gameObject;

		//シナリオ名を取得
		transform.Find("ContinueStory/Name").GetComponent<UILabel>().text = scenarioName;

		//該当のシナリオ画像を取得
		string image = MasterDao.MGstoryDao.GetDto(gstoryId).ImgUrl;
		// Each call adds another LazyLoadTexture. When the image arrives, the loading indicator is
		// hidden and the texture is set to alpha 0 before its TweenAlpha is enabled.
		continueStoryObject.AddComponent<LazyLoadTexture>().SetUrl(image
			, (Texture2D texture) =>
			{
				//ローディング画像を消す
				continueStoryObject.transform.Find("Texture/Loading").gameObject.SetActive(false);
				//画像をロード
				UITexture execUITexture = continueStoryObject.transform.Find("Texture").GetComponent<UITexture>();
				execUITexture.mainTexture = texture;
				execUITexture.alpha = 0.0f;
				//Alphaのアニメーションを開始
				continueStoryObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
			});
		//「続きから読む」ボタンを取得
		var startButtonObj = transform.Find("ContinueStory/StartButton").gameObject;
		int next_scenario_id = UserDao.GetGstoryContinueScenario(gstoryId);
		// The delegate finds OnReadStory by name and fills its parameters by position: slot 0 is
		// gstoryId and slot 1 is continueScenarioId.
		EventDelegate onClickEvent = new EventDelegate(this, "OnReadStory");
		onClickEvent.parameters[0].value = gstoryId;
		onClickEvent.parameters[1].value = next_scenario_id;
		startButtonObj.GetComponent<UIEventTrigger>().onClick.Add(onClickEvent);

		continueStoryObject.SetActive(true);

		// A null callback leaves any callback set earlier in place.
		if (callback != null)
		{
			_OnCloseCallback = callback;
		}
	}

	/// <summary>
	/// 「閉じる」ボタンのコールバック
	/// </summary>
	public void OnCloseButton()
	{
		if (_OnCloseCallback != null)
		{
			_OnCloseCallback();
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// 続きを読むイベントの実行処理
	/// </summary>
	public void OnReadStory(int gstoryId, int continueScenarioId = 0)
	{
		int specialStoryType = UserDao.ResumeStoryType;
		int specialChapterStoryType = UserDao.ResumeChapterStoryType;

		//シナリオセッションストレージを作成
		StoryHelper.SetContinueSession(gstoryId, continueScenarioId);

		// 特殊ストーリーセッションストレージを作成
		StoryHelper.SetSpecialStorySession(specialStoryType, specialChapterStoryType);

		StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
	}

	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update()
	{
		//タッチ入力の場合
		if (0 < Input.touchCount)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				_tapStartPosition = Input.GetTouch(0).position;
			}

			if (Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				_tapEndPosition = Input.GetTouch(0).position;
				var _position = _tapEndPosition - _tapStartPosition;
				// A flick must be at least 50 long, have a y at or below 0 (downward in screen
				// space), and move more vertically than horizontally. For example, a drag from
				// (100,500) to (120,420) gives (20,-80) with a length of about 82.5, so it closes
				// the panel.
				if (_position.magnitude >= _flickMagnitude
					&& _tapTimer <= _flickTime
					&& _position.y <= 0
					&& Mathf.Abs(_position.x) < Mathf.Abs(_position.y))
				{
					this.PlaySwipe();

				}
				_tapTimer = 0.0f;
			}
		}

		//マウス入力の場合
		if (Input.GetMouseButtonDown(0))
		{
			// マウスの位置をタッチ開始の位置へ代入
			_tapStartPosition = Input.mousePosition;
		}
		if (Input.GetMouseButtonUp(0))
		{
			// マウスの位置をタッチ終了の位置へ代入
			_tapEndPosition = Input.mousePosition;
			var _position = _tapEndPosition - _tapStartPosition;
			if (_position.magnitude >= _flickMagnitude
				&& _tapTimer <= _flickTime
				&& _position.y <= 0
				&& Mathf.Abs(_position.x) < Mathf.Abs(_position.y))
			{
				this.PlaySwipe();
			}
			_tapTimer = 0.0f;
		}
	}

	/// <summary>
	///「スワイプした時」の処理
	/// </summary>
	public void PlaySwipe()
	{
		// The flag allows only one fade, even if the touch and mouse branches both report the same
		// flick.
		if (!_animationPlayedFlag)
		{
			this.CloseSwipe();
			_animationPlayedFlag = true;
		}
	}

	/// <summary>
	///「スワイプで閉じる動作」の処理
	/// </summary>
	public void CloseSwipe()
	{
		TweenAlpha tween = gameObject.AddComponent<TweenAlpha>();
		tween.from = 1;
		tween.to = 0;
		tween.duration = 0.30f;
		tween.Play();
		// Finish is looked up by name and runs when the 0.3-second fade ends.
		tween.onFinished.Add(new EventDelegate(this, "Finish"));
	}

	/// <summary>
	///「アニメーション終了時」の処理
	/// </summary>
	void Finish()
	{
		this.OnCloseButton();
	}
}

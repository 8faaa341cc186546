/*
 * Picks and plays short voice clips for the top screen and the character selection screen, using
 * voice records fetched for each title. Using or setData fills mTransitionVoiceDao. ChooseTopVoice
 * or ChooseCharaVoice then picks one record into playableItem and resourceName. DownloadVoice
 * caches the file under the persistent data path and LoadClip turns it into audioClip, after which
 * PlayTop or PlayChara plays it. Play counts per voice id are stored as JSON in PlayerPrefs and
 * limit how often a record can be picked, while the popup image fields are static and shared by
 * all instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using SolteDor;

/// <summary>
/// 演出音声プレイヤー
/// </summary>
public class TransitionVoicePlayer : MonoBehaviour {
	// 演出音声対象タイプ(Topのボイス)
	private const int TARGET_TOP = 0;
	private const int TARGET_CHARA = 1;

	/// <summary>
	/// Matched against MTransitionVoiceDto.PlayType; a record with any other type value is never
	/// picked.
	/// </summary>
	private const int TYPE_RANDOM = 0;
	private const int TYPE_FORCE = 1;

	/// <summary>
	/// お気に入り音声、キャラごと音声：音量PlayerPrefsキー
	/// </summary>
	public static string voiceVolumeKey = "transition_voice_volume";
	/// <summary>
	/// デフォルト音量
	/// </summary>
	private const float DEFAULT_VOLUME = 0.5f;
	
	// 差分アセット上の音声ファイル格納ディレクトリ
	private const string RESOURCE_DIR = "TransitionVoice";
	/// <summary>
	/// プレイ回数情報を保存しておくPrefsのキー値
	/// </summary>
	private const string PLAY_COUNT_KEY = "transition_voice_play_count";

	/// <summary>
	/// Together with loadedTitleId, lets Using skip the request when the same title is already
	/// loaded.
	/// </summary>
	private bool isDone = false;
	private int loadedTitleId;
	/// <summary>
	/// Last character passed to ChooseCharaVoice; passing it again returns false without picking
	/// anything.
	/// </summary>
	private int choosedCharaId;

	private MTransitionVoiceDao mTransitionVoiceDao;
	private Dictionary<string, int> countList;
	/// <summary>
	/// The picked record, holding id as a string, fileName, count, and imageFileName for the top
	/// screen only. The id is also the key into countList.
	/// </summary>
	private Dictionary<string, object> playableItem;
	private GameObject voiceObj;
	private AudioSource audioSource;
	private AudioClip audioClip;
	private static GameObject imageRootObj;
	private static Camera camera;
	private static UITexture texture;
	private static Texture2D texture2D;
	private string resourceName;

	/// <summary>
	/// 破棄時、再生処理時の譜面適応を行わないフラグをOFFにする
	/// </summary>
	private void OnDestroy() {
		// Runs whenever any instance is destroyed, including the copy that PlayTop adds to
		// voiceObj.
		SessionData.Set(SessionDataKey.TRANSITION_VOICE, false);
	}

	/// <summary>
	/// 演出音声トップ画面表示
	/// </summary>
	public void PlayTop() {
		// Goes ahead only when LoadClip has produced a clip and LoadAudioData returns true.
		if (audioClip != null && audioClip.LoadAudioData()) {
			// A separate object kept across scene loads so that the voice keeps playing through a
			// scene change.
			voiceObj = new GameObject(RESOURCE_DIR);
			audioSource = voiceObj.AddComponent<AudioSource>();
			// This new component, not the current one, times the cleanup through VoiceEnd, so
			// voiceObj and the image popup are destroyed once the clip length has passed.
			var tp = voiceObj.AddComponent<TransitionVoicePlayer>();
			DontDestroyOnLoad(voiceObj);

			// texture2D is only set by SetThumnailTexture, which must finish before PlayTop for
			// the image popup to appear.
			if (texture2D != null) {
				SessionData.Set(SessionDataKey.TRANSITION_VOICE, true);

		        imageRootObj = Instantiate(Resources.Load("Prefabs/Popup/TransitionVoicePopup") as GameObject) as GameObject;
		        camera = imageRootObj.transform.Find("Camera").gameObject.GetComponent<Camera>();
		        texture = imageRootObj.transform.Find("Texture").gameObject.GetComponent<UITexture>();
		        camera.depth = 700;
		        texture.mainTexture = texture2D;
				DontDestroyOnLoad(imageRootObj);
			}
			// Requires a prior ChooseTopVoice, which loads countList and adds this key with 0;
			// without it the increment has no entry to update.
			var resourceKey = playableItem["id"].ToString();
			countList[resourceKey]++;
			var saveData = Json.Serialize(countList);
			PlayerPrefs.SetString(PLAY_COUNT_KEY, saveData);

			audioSource.volume = PlayerPrefs.GetFloat(voiceVolumeKey, DEFAULT_VOLUME);
	        audioSource.PlayOneShot(audioClip);
			// The clip length in seconds is stored in the session and is also the delay before
			// destruction.
			SessionData.Set(SessionDataKey.TRANSITION_VOICE_TIME, audioClip.length);
			tp.VoiceEnd(audioClip.length);
		}
	}

	public IEnumerator SetThumnailTexture() {
		// Reads imageFileName from playableItem, and only ChooseTopVoice sets that key, so this
		// follows a top-screen pick.
		yield return CommonWebRequest.Texture(
			MasterDao.SRC_DOMAIN + playableItem["imageFileName"],
			delegate(Texture2D getTexture) {
				texture2D = getTexture;
			}, 0, 0);
	}

	/// <summary>
	/// 演出音声キャラ選択画面表示
	/// </summary>
	public IEnumerator PlayChara() {
		// The download and clip load finish before the play count is raised.
		yield return DownloadVoice();
		if (audioClip != null && audioClip.LoadAudioData()) {
			var resourceKey = playableItem["id"].ToString();
			countList[resourceKey]++;
			var saveData = Json.Serialize(countList);
			PlayerPrefs.SetString(PLAY_COUNT_KEY, saveData);
			PlayerPrefs.Save();

			audioSource.volume = PlayerPrefs.GetFloat(voiceVolumeKey, DEFAULT_VOLUME);
			// Plays through the audioSource created in Using and assigns it as the clip, so
			// StopCharaVoice can stop it.
			audioSource.clip = audioClip;
			audioSource.Play();
		}
	}
	
	/// <summary>
	/// キャラ音声停止
	/// </summary>
	public void StopCharaVoice(){
		audioSource.Stop();
	}

	public void VoiceEnd(float waitTime) {
		// Both destructions are scheduled after waitTime. Because imageRootObj is static, this
		// removes the popup made by the latest PlayTop.
		Destroy(gameObject, waitTime);
		Destroy(imageRootObj, waitTime);
	}

	/// <summary>
	/// DaoがNullでないかを判定
	/// </summary>
	/// <returns><c>true</c>, if dao was enabled, <c>false</c> otherwise.</returns>
	public bool EnableDao() {
		// Stays false when the response had no m_transition_voice entry and setData was never
		// called.
		return mTransitionVoiceDao != null;
	}

	/// <summary>
	/// トップ画面で流す音声を決定する
	/// </summary>
	/// <returns>true:トップ画面に反映する音声を持っている false:トップ画面に反映する音声を持っていない</returns>
	public bool ChooseTopVoice() {
		// Uses the DAO without a check, so callers should confirm EnableDao first.
		var voiceData = mTransitionVoiceDao.GetDtoList();
		if (voiceData.Count == 0 ) {
			return false;
		}

		// 再生回数を読み込み
		LoadCountListPref();

		// レコードをタイプ付きリストに整理する
		IList forceList = new List<MTransitionVoiceDto>();
		IList randomList = new List<MTransitionVoiceDto>();
		for (var i = 0; i < voiceData.Count; i++) {
			var data = voiceData[i];
			// Force records are tried in list order, and the first one with plays left wins, so
			// they take priority over random ones.
			if (data.PlayType == TYPE_FORCE) {
				forceList.Add(data);
			} else if (data.PlayType == TYPE_RANDOM) {
				randomList.Add(data);
			}
		}

		// タイプ優先で流す音声を決定する。
		if (forceList.Count > 0) {
			for (int i = 0; i < forceList.Count; i++) {
				var data = forceList[i] as MTransitionVoiceDto;
				var resourceKey = data.VoiceId.ToString ();
				if (!countList.ContainsKey(resourceKey)) {
					// Adding the key here lets PlayTop or PlayChara increment it later.
					countList[resourceKey] = 0;
				}
				// A Count below 0 means unlimited, since MTransitionVoiceDto turns a stored 0 into
				// -1. Example: with Count 3, a play count of 2 is still playable and a play count
				// of 3 is not.
				if (data.Count < 0 || countList[resourceKey] < data.Count) {
					playableItem = new Dictionary<string, object>();
					playableItem ["id"] = data.VoiceId.ToString ();
					playableItem ["fileName"] = data.VoiceFile;
					playableItem ["imageFileName"] = data.ImageFile;
					playableItem ["count"] = data.Count;
					resourceName = data.VoiceFile;
					return true;
				}
			}
		}

		// 重複可能音声が流す音声としてストックされている場合はランダムで決定する。
		if (randomList.Count > 0) {
			IList playableRandom = new List<MTransitionVoiceDto>();
			for(int i = 0; i < randomList.Count; i++) {
				var data = randomList[i] as MTransitionVoiceDto;
				var resourceKey = data.VoiceId.ToString ();
				if (!countList.ContainsKey(resourceKey)) {
					countList[resourceKey] = 0;
				}
				if (data.Count < 0 || countList[resourceKey] < data.Count) {
					playableRandom.Add(data);
				}
			}
			if(playableRandom.Count > 0) {
				// The int overload of Random.Range excludes the upper bound, so idx runs from 0 to
				// Count-1.
				var idx = Random.Range(0, playableRandom.Count);
				var data = playableRandom[idx] as MTransitionVoiceDto;
				playableItem = new Dictionary<string, object>();
				playableItem ["id"] = data.VoiceId.ToString ();
				playableItem ["fileName"] = data.VoiceFile;
				playableItem ["imageFileName"] = data.ImageFile;
				playableItem ["count"] = data.Count;
				resourceName = data.VoiceFile;
				return true;
			}

		}
		return false;
	}

	/// <summary>
	/// キャラ音声選択で流す音声を決定する
	/// </summary>
	/// <param name="charaId">Chara identifier.</param>
	public bool ChooseCharaVoice(int charaId) {
		var voiceData = mTransitionVoiceDao.GetDtoList();

		// Stopped and cleared before any check, so even a false return leaves no clip ready to
		// play.
		audioSource.Stop();
		audioClip = null;
		resourceName = null;

		// レコードがない場合か、選択済みキャラの時は処理を終了する。
		if (voiceData.Count == 0 || choosedCharaId == charaId) {
			return false;
		}
		// Recorded before the search, so a character with no playable voice is remembered too and
		// will not be searched again until another character is chosen.
		choosedCharaId = charaId;
		
		// 再生回数を読み込み
		LoadCountListPref();

		// 選択キャラの音声のみのリストに整理する
		IList forceList = new List<MTransitionVoiceDto>();
		IList randomList = new List<MTransitionVoiceDto>();
		for (var i = 0; i < voiceData.Count; i++) {
			var data = voiceData[i];
			if (data.CharaId == charaId) {
				if (data.PlayType == TYPE_FORCE) {
					forceList.Add(data);
				} else if (data.PlayType == TYPE_RANDOM) {
					randomList.Add(data);
				}
			}
		}

		// Unlike the top screen, force records for a character are picked at random among those
		// with plays left.
		if (forceList.Count > 0) {
			IList playableForce = new List<MTransitionVoiceDto>();
			for (int i = 0; i < forceList.Count; i++) {
				var data = forceList[i] as MTransitionVoiceDto;
				var resourceKey = data.VoiceId.ToString ();
				if (!countList.ContainsKey(resourceKey)) {
					countList[resourceKey] = 0;
				}
				if (data.Count < 0 || countList[resourceKey] < data.Count) {
					playableForce.Add(data);
				}
			}
			if(playableForce.Count > 0) {
				// 強制再生音声がある場合はランダムで決定する
				var idx = Random.Range(0, playableForce.Count);
				var data = playableForce[idx] as MTransitionVoiceDto;
				playableItem = new Dictionary<string, object>();
				playableItem ["id"] = data.VoiceId.ToString();
				playableItem ["fileName"] = data.VoiceFile;
				playableItem ["count"] = data.Count;
				resourceName = data.VoiceFile;
				return true;
			}
		}
		// 強制再生音声がない場合は通常の音声をランダムで選ぶ。
		if (randomList.Count > 0) {
			IList playableRandom = new List<MTransitionVoiceDto>();
			for(int i = 0; i < randomList.Count; i++) {
				var data = randomList[i] as MTransitionVoiceDto;
				var resourceKey = data.VoiceId.ToString ();
				if (!countList.ContainsKey(resourceKey)) {
					countList[resourceKey] = 0;
				}
				if (data.Count < 0 || countList[resourceKey] < data.Count) {
					playableRandom.Add(data);
				}
			}
			if(playableRandom.Count > 0) {
				var idx = Random.Range(0, playableRandom.Count);
				var data = playableRandom[idx] as MTransitionVoiceDto;
				playableItem = new Dictionary<string, object>();
				playableItem ["id"] = data.VoiceId.ToString();
				playableItem ["fileName"] = data.VoiceFile;
				playableItem ["count"] = data.Count;
				resourceName = data.VoiceFile;
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// 選択楽曲の演出音声を取得した
	/// </summary>
	/// <returns>The voice.</returns>
	public IEnumerator DownloadVoice() {
		// Builds persistent path/Audio/TransitionVoice/file name; LoadClip builds the same string,
		// so the two must stay in step.
		string path = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", RESOURCE_DIR, resourceName);
		
		// PersistentDataPath下で持っている場合はPersistentDataPathのものを使う
		if (!File.Exists(path)) {
			string url = MasterDao.SRC_DOMAIN + this.resourceName;
			// The download result is ignored; LoadClip checks for the file instead and leaves
			// audioClip null when the file is absent.
			IEnumerator process = CommonWebRequest.Download(url, path, delegate (bool result) {
				// do nothing
			});
			while (process.MoveNext()) {
				yield return null;
			}
		}
		yield return LoadClip();
	}

	/// <summary>
	/// DLまたはキャッシュから演出音声データを取得し、AudioClipへ変換する
	/// </summary>
	/// <returns>The clip.</returns>
	public IEnumerator LoadClip() {
		var path = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", RESOURCE_DIR, resourceName);
		if (File.Exists(path) == false) {
			this.audioClip = null;
			yield break;
		}
		// The file: prefix makes WWW read the cached local file rather than fetch it over the
		// network.
		using (WWW www = new WWW("file:" + path)) {
			yield return www;
			this.audioClip = www.GetAudioClipCompressed();
			audioClip.name = resourceName;
		}
	}

	/// <summary>
	/// 演出音声鳴動回数記録の保存データを読み込み
	/// </summary>
	private void LoadCountListPref() {
		// GetString returns an empty string when the key is missing, so countList then starts
		// empty. Stored JSON numbers are turned into ints with Convert.ToInt32.
		var saveData = PlayerPrefs.GetString(PLAY_COUNT_KEY);

		// saveListを代入する
		countList = new Dictionary<string, int>();
		if (!string.IsNullOrEmpty(saveData)) {
			var loadData = Json.Deserialize(saveData) as Dictionary<string, object>;
			if (loadData.Count > 0) {
				foreach (var data in loadData) {
					countList[data.Key] = System.Convert.ToInt32(data.Value);
				}
			}
		}
	}

	#region === API通信 ===
	public void setData(KeyValuePair<string, object> tableKeyValue) {
		// Builds the DAO from table data fetched elsewhere; unlike Using, it creates neither
		// voiceObj nor audioSource.
		this.mTransitionVoiceDao = new MTransitionVoiceDao(tableKeyValue.Value as IList);
	}

	public IEnumerator Using(int titleId) {
		// 前回のデータが残っている場合はデータを再利用する
		if (isDone && loadedTitleId == titleId) yield break;

		// 通信パラメータを設定
		Dictionary<string, object> param = new Dictionary<string, object>();
		// title_id
		param.Add("title_id", titleId);
		//  通信が進み、ここに結果が代入される事を期待する
		string responseData = string.Empty;

		IEnumerator process = CommonWebRequest.Api("/api/get_transition_voice_api.php", param, delegate(string response) {
			responseData = response;
		});
		while (process.MoveNext()) {
			yield return null;
		}
		
		// データが取れなかった場合は何もせず処理を終了
		if (string.IsNullOrEmpty(responseData)) yield break;

		// サーバからのレスポンスデータをDictionaryにしておく
		IDictionary<string, object> responseDataDic = Json.Deserialize(responseData) as Dictionary<string, object>;

		// 取得したデータを内部に保持する
		try {
			foreach (var pair in responseDataDic) {
				if (pair.Key == "m_transition_voice" && pair.Value != null) {
					mTransitionVoiceDao = new MTransitionVoiceDao(pair.Value as IList);
					// The audio object is created only when the voice table is present;
					// ChooseCharaVoice, PlayChara and StopCharaVoice use this audioSource.
					voiceObj = new GameObject(RESOURCE_DIR);
					audioSource = voiceObj.AddComponent<AudioSource>();
				}
			}
			// Set even when m_transition_voice was absent, so a title with no voices is still
			// treated as loaded.
			isDone = true;
			loadedTitleId = titleId;
		} catch (KeyNotFoundException e) {
			Debug.LogError(e.StackTrace);
		}
		
		// エラー時はエラー画面に遷移
		if (!isDone) {
			IEnumerator errorProcess = CommonSceneManager.ErrorScene();
			while (errorProcess.MoveNext()) {
				yield return null;
			}
			yield return new WaitForSeconds(1f);
		}
	} 
	#endregion
}

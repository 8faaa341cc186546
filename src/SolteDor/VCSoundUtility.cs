/*
 * Static front end for sound control. Each call first checks whether a handler is attached to its
 * matching static event, and if so passes the request to that handler instead of doing the work
 * itself. With no handler, the play, volume and mute calls create one VCSoundManager on a new
 * GameObject the first time they need it and forward to it. Stop and unload act only if that
 * manager already exists. Volume and mute settings are also written to PlayerPrefs under keys
 * built from the SoundType name, and the getters read them back from there rather than from the
 * manager.
 */
using UnityEngine;

namespace SolteDor
{
	/// <summary>
	/// サウンドユーティリティ.
	/// </summary>
	public class VCSoundUtility {

		// サウンドの種類
		public enum SoundType
		{
			SE, // Sound Effect
			BGM, // Back Ground Music
			ME, // Music Effect
		}

		// BGMオプション
		public struct BGMOption
		{
			public bool isCrossFade; 	// クロスフェード
			public bool isLoop;			// ループ
			public float fadeTime;		// フェード時間
			/// <summary>
			/// Sets the values the two-argument Play overloads use: no cross-fade, no loop, and a
			/// 0.2 second fade. A plain new BGMOption would have fadeTime 0.
			/// </summary>
			public void defaultInit()
			{
				isCrossFade = false;
				isLoop = false;
				fadeTime = 0.2f;
			}
		}
		/// <summary>
		/// Subscribing to any of these events replaces the built-in manager for that operation. The
		/// option argument of Play is not passed to OnPlay or OnPlayAudioClip.
		/// </summary>
		public static event System.Action<string, SoundType> OnPlay;			// サウンド再生
		public static event System.Action<AudioClip, SoundType> OnPlayAudioClip;// サウンド再生
		public static event System.Action<SoundType> OnStop;					// 停止
		public static event System.Action<SoundType, float> OnSetVolume;		// 音量設定
		public static event System.Func<SoundType, float> OnGetVolume;			// 音量を取得
		public static event System.Action<SoundType, bool> OnSetMute;			// ミュート設定
		public static event System.Func<SoundType, bool> OnGetMute;				// ミュートを取得
		public static event System.Action<bool> OnUnloadSoundClips;				// キャッシュ全て解放

		/// <summary>
		/// Null until a play, volume or mute call runs without an event handler, then reused for
		/// the rest of the run.
		/// </summary>
		private static Core.VCSoundManager manager;

		// 初期化
		private static void StartUp()
		{
			// The null check means the manager is created and Initialize is called only once,
			// however many calls reach StartUp.
			if (null == manager) {
				manager = new GameObject( typeof(Core.VCSoundManager).ToString() ).AddComponent<Core.VCSoundManager>();
				manager.Initialize();
			}
		}
		// サウンド再生
		public static void Play(string fileName, SoundType type)
		{
			BGMOption option = new BGMOption();
			option.defaultInit();
			Play(fileName, type, option);
		}
		// サウンド再生
		public static void Play(string fileName, SoundType type, BGMOption option)
		{
			if (null != OnPlay) {
				OnPlay(fileName, type);
			} else {
				StartUp();
				manager.SetSound(fileName, type, option);
			}
		}
		// サウンド再生
		public static void Play(AudioClip audioClip, SoundType type)
		{
			BGMOption option = new BGMOption();
			option.defaultInit();
			Play(audioClip, type, option);
		}
		// サウンド再生
		public static void Play(AudioClip audioClip, SoundType type, BGMOption option)
		{
			if (null != OnPlayAudioClip) {
				OnPlayAudioClip(audioClip, type);
			} else {
				StartUp();
				manager.SetSound(audioClip, type, option);
			}
		}
		// 停止
		public static void Stop(SoundType type, float fadeTime = 0.2f)
		{
			if (null != OnStop) {
				OnStop(type);
			} else {
				// Stop never creates the manager, so stopping before anything has played does
				// nothing.
				if (null != manager) {
					manager.Stop(type, fadeTime);
				}
			}
		}

		// 音量設定
		public static void SetVolume(SoundType type, float volume)
		{
			if (null != OnSetVolume) {
				OnSetVolume(type, volume);
			} else {
				StartUp();
				manager.SetVolume(type, volume);
				// For SoundType.BGM the key is SOUND_VOLUME_BGM, the same key GetVolume reads.
				PlayerPrefs.SetFloat(("SOUND_VOLUME_" + type.ToString()), volume);
			}
		}
		// 音量取得
		public static float GetVolume(SoundType type)
		{
			if (null != OnGetVolume) {
				return OnGetVolume(type);
			} else {
				// Falls back to 1 when no volume was ever saved. It reports the saved value, not
				// the manager's live volume.
				return PlayerPrefs.GetFloat(("SOUND_VOLUME_" + type.ToString()), 1f);
			}
		}
		// ミュート設定
		public static void SetMute(SoundType type, bool mute)
		{
			if (null != OnSetMute) {
				OnSetMute(type, mute);
			} else {
				StartUp();
				manager.SetMute(type, mute);
				// bool.ToString stores "True" or "False", which Convert.ToBoolean in GetMute
				// parses back.
				PlayerPrefs.SetString(("SOUND_MUTE_" + type.ToString()), mute.ToString());
			}
		}
		// ミュートを取得
		public static bool GetMute(SoundType type)
		{
			if (null != OnGetMute) {
				return OnGetMute(type);
			} else {
				// No saved key means unmuted. A stored string that Convert.ToBoolean rejects is
				// logged and also reads as false.
				if (PlayerPrefs.HasKey(("SOUND_MUTE_" + type.ToString()))) {
					bool ret = false;
					try {
						ret = System.Convert.ToBoolean( PlayerPrefs.GetString(("SOUND_MUTE_" + type.ToString()), false.ToString()) );
					} catch {
						Debug.LogError("【SOLTEDOR】[VCSound]GetMute() System.Convert.ToBoolean( prefsData ) Error!!");
					}
					return ret;
				} else {
					return false;
				}
			}
		}
		// キャッシュ解放
		public static void UnloadSoundClips(bool isAll = false)
		{
			if (null != OnUnloadSoundClips) {
				OnUnloadSoundClips(isAll);
			} else {
				if (null != manager) {
					manager.UnloadSoundClips(isAll);
				}
			}
		}
	}
}

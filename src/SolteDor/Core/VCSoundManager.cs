/*
 * Plays, caches and unloads audio clips for each sound type, with one VCSoundPlayerPairContainer
 * per type under this persistent object. A play request goes from SetSound into a coroutine that
 * first asks PlayInitialize whether to go on. It then waits for AddAudioClipInfo to fill the
 * shared AudioClipInfos cache from a given clip, a file under the persistent data path or
 * Resources, and finally hands the cached entry to the type's container. playName holds the last
 * name requested per type; it stops the same BGM from restarting and decides which cached clips
 * UnloadSoundClips keeps. Initialize must run before the play, stop, volume, mute and unload
 * calls, because they read the dictionaries it creates.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace SolteDor.Core
{
    public class VCSoundManager : MonoBehaviour
    {
        /// <summary>
        /// Cache entry for one clip, keyed in AudioClipInfos by resourceName; clip is null until
        /// loaded or after unloading, and isResourcesClip tells UnloadSoundClips whether
        /// Resources.UnloadAsset applies.
        /// </summary>
        public class AudioClipInfo
        {
            public string resourceName;
            public AudioClip clip;
            public VCSoundUtility.SoundType type;
            public bool isResourcesClip;
            public VCSoundUtility.BGMOption option;

            /// <summary>
            /// isResourcesClip is left false here; the load paths set it.
            /// </summary>
            public AudioClipInfo(string resourceName, VCSoundUtility.SoundType soundType, VCSoundUtility.BGMOption option, AudioClip audioClip = null)
            {
                this.resourceName = resourceName;
                type = soundType;
                clip = audioClip;
                this.option = option;
            }
        }

        /// <summary>
        /// One two-player container per SoundType, filled by Initialize.
        /// </summary>
        private Dictionary<VCSoundUtility.SoundType, VCSoundPlayerPairContainer> soundPlayerContainer;
        /// <summary>
        /// Last name requested per type, set by PlayInitialize and cleared to empty by Stop and
        /// UnloadSoundClips(true); an entry equal to a cached resourceName keeps that clip from
        /// being unloaded.
        /// </summary>
        private Dictionary<VCSoundUtility.SoundType, string> playName;
        /// <summary>
        /// Keyed by resource name only, so the same name requested under another type replaces the
        /// earlier entry when it is loaded.
        /// </summary>
        private Dictionary<string, AudioClipInfo> AudioClipInfos = new Dictionary<string, AudioClipInfo>();

        #region 初期化
        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // Keeps the manager, and the player objects parented under it, alive across scene
            // loads.
            DontDestroyOnLoad(gameObject);

            // PlayInitialize calls this again when a container or player is missing, and that also
            // forgets every playName entry.
            this.playName = new Dictionary<VCSoundUtility.SoundType, string>();
            this.soundPlayerContainer = new Dictionary<VCSoundUtility.SoundType, VCSoundPlayerPairContainer>();

            // Enum.GetValues covers every SoundType, so each type gets a container with its two
            // players.
            foreach (VCSoundUtility.SoundType type in System.Enum.GetValues(typeof(VCSoundUtility.SoundType)))
            {
                this.soundPlayerContainer[type] = new VCSoundPlayerPairContainer();
                this.soundPlayerContainer[type].Initialize(transform, type);
            }
        }
        #endregion
        #region 再生
        /// <summary>
        /// サウンドの設定
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="type"></param>
        public void SetSound(string fileName, VCSoundUtility.SoundType type, VCSoundUtility.BGMOption option)
        {
            // Returns at once; loading and playback continue in the coroutine.
            StartCoroutine(Play(fileName, type, option));
        }
        /// <summary>
        /// サウンドの設定
        /// </summary>
        /// <param name="audioClip"></param>
        /// <param name="type"></param>
        public void SetSound(AudioClip audioClip, VCSoundUtility.SoundType type, VCSoundUtility.BGMOption option)
        {
            // The clip's name becomes its cache key and its playName value.
            StartCoroutine(Play(audioClip, type, option));
        }
        /// <summary>
        /// 再生初期化
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private bool PlayInitialize(string fileName, VCSoundUtility.SoundType type)
        {
            // Rebuilds all containers if this type's container is absent or one of its players has
            // been destroyed; NullCheck uses Unity's destroyed-object equality.
            if (!soundPlayerContainer.ContainsKey(type)
                || soundPlayerContainer[type] == null
                || !soundPlayerContainer[type].NullCheck())
            {
                Initialize();
            }

            // Only BGM is deduplicated: a request for the BGM name already recorded while either
            // BGM player is still sounding is ignored, so calling SetSound with the same BGM twice
            // keeps the first playback running. SE and ME always play again.
            if (type == VCSoundUtility.SoundType.BGM
                && playName.ContainsKey(type)
                && playName[type] == fileName
                && soundPlayerContainer[type].IsPlaying())
            {
                return false;
            }

            // Recorded before the clip is loaded, so UnloadSoundClips treats it as in use from
            // this point.
            playName[type] = fileName;

            return true;
        }

        /// <summary>
        /// サウンド再生
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="type"></param>
        private IEnumerator Play(string fileName, VCSoundUtility.SoundType type, VCSoundUtility.BGMOption option)
        {
            // A false result ends the request without loading or playing anything.
            if (!PlayInitialize(fileName, type))
            {
                yield break;
            }

            // Waits until the clip is cached or the load attempt has ended; a failed file or
            // Resources load still leaves an entry, with a null clip.
            yield return StartCoroutine(AddAudioClipInfo(fileName, type, option));

            // Reads the entry by name after the wait, because AddAudioClipInfo stores it in the
            // cache instead of returning it.
            soundPlayerContainer[type].Play(AudioClipInfos[fileName]);
        }

        /// <summary>
        /// サウンド再生
        /// </summary>
        /// <param name="audioClip"></param>
        /// <param name="type"></param>
        private IEnumerator Play(AudioClip audioClip, VCSoundUtility.SoundType type, VCSoundUtility.BGMOption option)
        {
            // The supplied clip's name serves as the resource name.
            if (!PlayInitialize(audioClip.name, type))
            {
                yield break;
            }

            yield return StartCoroutine(AddAudioClipInfo(audioClip.name, type, option, audioClip));

            soundPlayerContainer[type].Play(AudioClipInfos[audioClip.name]);
        }
        #endregion

        /// <summary>
        /// Fills AudioClipInfos[resourceName] and finishes once the clip can be used or its load
        /// has failed. A cached entry is reused only when its type matches and its clip is still
        /// set; otherwise a new entry replaces it. That entry is then loaded from disk or Resources
        /// when no clip is given, or waits for the given clip's data to load.
        /// </summary>
        public IEnumerator AddAudioClipInfo(string resourceName, VCSoundUtility.SoundType soundType, VCSoundUtility.BGMOption option, AudioClip audioClip = null)
        {
            if (AudioClipInfos.ContainsKey(resourceName)
                && (AudioClipInfos[resourceName]).type == soundType
                && (AudioClipInfos[resourceName]).clip != null)
            {
                // A cache hit still takes the new option, so fade and loop settings follow the
                // latest request.
                AudioClipInfos[resourceName].option = option;
                Debug.Log("【SOLTEDOR】[VCSound] clip in Cache!!! :" + resourceName);
                yield break;
            }
            // Stored before loading so that the load coroutine fills this same object.
            AudioClipInfos[resourceName] = new AudioClipInfo(resourceName, soundType, option, audioClip);

            if (audioClip == null)
            {
                yield return StartCoroutine(LoadAudioClip((AudioClipInfos[resourceName]), soundType));
            }
            else
            {
                while (audioClip.loadState == AudioDataLoadState.Loading) yield return null;

                // A failed or unloaded clip is logged and left in the entry as it was given.
                if (AudioDataLoadState.Failed == audioClip.loadState
                    || AudioDataLoadState.Unloaded == audioClip.loadState)
                {
                    Debug.LogError("【SOLTEDOR】[VCSound]AudioClip LoadState is " + audioClip.loadState.ToString());
                    yield break;
                }
                // Clips passed in by the caller are not released through Resources.UnloadAsset.
                AudioClipInfos[resourceName].isResourcesClip = false;
            }
        }

        /// <summary>
        /// オーディオデータの読み込み
        /// </summary>
        /// <param name="clipInfo">クリップ情報</param>
        /// <param name="type">タイプ</param>
        private IEnumerator LoadAudioClip(AudioClipInfo clipInfo, VCSoundUtility.SoundType type)
        {
            // Looks first under the persistent data path; for example, type BGM and resourceName
            // "title.mp3" give {persistent}/Audio/BGM/title.mp3.
            string path = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", type.ToString(), clipInfo.resourceName);

            if (File.Exists(path))
            {
                Debug.Log("【SOLTEDOR】[VCSound] loading :" + path);
                // The "file:" prefix lets WWW read the local file; GetAudioClip asks for a 2D,
                // streamed MPEG clip.
                using (WWW www = new WWW("file:" + path))
                {
                    // Suspends until the file has been read.
                    yield return www;
                    clipInfo.clip = www.GetAudioClip(false, true, AudioType.MPEG);
                    // Named after resourceName so the clip's name matches its cache key.
                    clipInfo.clip.name = clipInfo.resourceName;
                    clipInfo.isResourcesClip = false;
                }
            }
            else
            {
                try
                {
                    // Falls back to Resources, using resourceName up to its first ".mp3":
                    // "title.mp3" loads Audio/BGM/title, and a name without ".mp3" is used whole.
                    string path2 = "Audio/" + type.ToString() + "/";
                    Debug.Log("【SOLTEDOR】[VCSound] loading : " + path2 + clipInfo.resourceName);
                    clipInfo.clip = (AudioClip)Resources.Load(path2 + clipInfo.resourceName.Split(new string[] { ".mp3" }, System.StringSplitOptions.None)[0], typeof(AudioClip));
                    clipInfo.isResourcesClip = true;
                    // If Resources.Load found nothing, clip is null and this assignment throws, so
                    // the catch logs it and leaves clip null.
                    clipInfo.clip.name = clipInfo.resourceName;
                }
                catch
                {
                    Debug.LogError("【SOLTEDOR】[VCSound] file is NotFound : " + clipInfo.resourceName);
                    clipInfo.clip = null;
                }
            }
        }

        private void OnDestroy()
        {
            // Passing true clears every playName entry first, so no cached clip is kept.
            UnloadSoundClips(true);
        }

        #region SE&BGM

        /// <summary>
        /// サウンドの停止
        /// </summary>
        public void Stop(VCSoundUtility.SoundType type, float fadeTime)
        {
            // Types without a container are ignored.
            if (soundPlayerContainer.ContainsKey(type)
                && soundPlayerContainer[type] != null)
            {
                soundPlayerContainer[type].Stop(fadeTime);
                // Clearing the name lets the same BGM start again and lets its clip be unloaded.
                playName[type] = string.Empty;
            }
        }

        /// <summary>
        /// ボリューム変更
        /// </summary>
        public void SetVolume(VCSoundUtility.SoundType type, float volume)
        {
            // Applies to both players of the type; a later Play or FadeIn on a player can
            // overwrite it with VCSoundUtility.GetVolume.
            if (soundPlayerContainer.ContainsKey(type)
                && soundPlayerContainer[type] != null)
            {
                soundPlayerContainer[type].SetVolume(volume);
            }
        }

        /// <summary>
        /// ミュートの切り替え
        /// </summary>
        public void SetMute(VCSoundUtility.SoundType type, bool mute)
        {
            if (soundPlayerContainer.ContainsKey(type)
                && soundPlayerContainer[type] != null)
            {
                soundPlayerContainer[type].SetMute(mute);
            }
        }
        #endregion
        #region メモリ解放

        /// <summary>
        /// Drops the clip of every cached entry whose name is not the current playName of its type;
        /// with isAll true those names are cleared first, so every entry is dropped. Entries stay
        /// in the dictionary with a null clip, and the next AddAudioClipInfo for that name reloads
        /// them. playName must hold each cached entry's type, as it does for entries added through
        /// Play, or the lookup throws.
        /// </summary>
        public void UnloadSoundClips(bool isAll = false)
        {
            if (isAll)
            {
                foreach (VCSoundUtility.SoundType type in System.Enum.GetValues(typeof(VCSoundUtility.SoundType)))
                {
                    if (this.playName.ContainsKey(type))
                    {
                        this.playName[type] = string.Empty;
                    }
                }
            }

            foreach (KeyValuePair<string, AudioClipInfo> clipInfo in AudioClipInfos)
            {
                if (clipInfo.Value != null
                    && clipInfo.Value.resourceName != playName[clipInfo.Value.type])
                {
                    if (null != clipInfo.Value.clip)
                    {
                        if (clipInfo.Value.isResourcesClip)
                        {
                            // Only Resources-loaded clips are unloaded one by one.
                            Resources.UnloadAsset(clipInfo.Value.clip);
                        }
                        Debug.Log("【SOLTEDOR】[VCSound] UnloadSoundClips " + clipInfo.Value.resourceName);

                    }
                    clipInfo.Value.clip = null;
                }
            }
            // Lets Unity release assets that are no longer referenced, which can include the clips
            // whose references were just cleared.
            Resources.UnloadUnusedAssets();
        }

        #endregion
    }
}

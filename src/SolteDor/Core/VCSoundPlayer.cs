/*
 * Wraps one AudioSource that plays BGM with optional fade-out, fade-in and looping, or fires SE
 * and ME as one-shots. Play, Stop, FadeOut and FadeIn are coroutines started by method name
 * through the name constants, which lets ForceStop halt them with StopCoroutine before starting a
 * new Stop. IsFading is raised while Play or an actual stop runs, and VCSoundPlayerPairContainer
 * reads it to decide whether to force-stop first. playingAudioClipInfo holds the entry now playing
 * and supplies FadeIn's target volume.
 */
using UnityEngine;
using System.Collections;

namespace SolteDor.Core
{
    public class VCSoundPlayer : MonoBehaviour
    {
        /// <summary>
        /// クロスフェード中はYes
        /// </summary>
        public bool IsFading = false;

        private AudioSource source = null;
        /// <summary>
        /// Entry playing on this source; FadeIn reads its type for the target volume and Stop
        /// clears it.
        /// </summary>
        VCSoundManager.AudioClipInfo playingAudioClipInfo = null;

        /// <summary>
        /// Method names given to StartCoroutine and StopCoroutine; they must match the coroutine
        /// methods exactly, and StopCoroutine by name only reaches coroutines that were started by
        /// name.
        /// </summary>
        private const string COROUTINE_NAME_PLAY = "Play";
        private const string COROUTINE_NAME_STOP = "Stop";
        private const string COROUTINE_NAME_FADE_OUT = "FadeOut";
        private const string COROUTINE_NAME_FADE_IN = "FadeIn";

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(bool isMainPlayer)
        {
            // An AudioSource is added only if the object has none, and source is assigned only in
            // that case.
            if (!gameObject.GetComponent<AudioSource>())
            {
                source = gameObject.AddComponent<AudioSource>();
                // Looping is on by default; a BGM play then sets it from the option.
                source.loop = true;
            }

            IsFading = false;
        }
        /// <summary>
        /// 再生
        /// </summary>
        public void PlayAsync(VCSoundManager.AudioClipInfo audioClipInfo)
        {
            // Runs synchronously up to its first yield, so an SE or ME is already playing when
            // this returns.
            StartCoroutine(COROUTINE_NAME_PLAY, audioClipInfo);
        }
        /// <summary>
        /// Calls Initialize again if no AudioSource is assigned, then branches on the entry's type.
        /// </summary>
        private IEnumerator Play(VCSoundManager.AudioClipInfo audioClipInfo)
        {
            IsFading = true;

            if (source == null)
            {
                Initialize(false);
            }

            switch (audioClipInfo.type)
            {
                case VCSoundUtility.SoundType.BGM:
                    // A BGM already sounding on this same source fades out over option.fadeTime
                    // seconds when that is above zero, then stops at volume 0 before the new clip
                    // starts.
                    if (source.isPlaying)
                    {
                        if (audioClipInfo.option.fadeTime > 0)
                        {
                            // Waits for the fade to finish before switching clips.
                            yield return StartCoroutine(COROUTINE_NAME_FADE_OUT, audioClipInfo.option.fadeTime);
                        }
                        source.Stop();
                        source.volume = 0;
                    }

                    // 再生
                    playingAudioClipInfo = audioClipInfo;
                    source.clip = audioClipInfo.clip;
                    // The option sets looping per clip, overriding the default from Initialize.
                    source.loop = audioClipInfo.option.isLoop;

                    // A null clip, for example after a failed load, is assigned but not played.
                    if (source.clip != null)
                    {
                        source.Play();
                        // With a fade the volume rises from 0 to the type's configured volume;
                        // without one, the configured volume is set at once.
                        if (audioClipInfo.option.fadeTime > 0)
                        {
                            yield return StartCoroutine(COROUTINE_NAME_FADE_IN, audioClipInfo.option.fadeTime);
                        }
                        else
                        {
                            source.volume = VCSoundUtility.GetVolume(audioClipInfo.type);
                        }
                    }
                    break;

                case VCSoundUtility.SoundType.ME:
                case VCSoundUtility.SoundType.SE:
                default:
                    // One-shots layer over whatever this source is playing and use its current
                    // volume.
                    source.PlayOneShot(audioClipInfo.clip, source.volume);
                    break;
            }

            IsFading = false;
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void StopAsync(float fadeTime)
        {
            StartCoroutine(COROUTINE_NAME_STOP, fadeTime);
        }
        /// <summary>
        /// Does nothing when the source is silent, leaving IsFading and playingAudioClipInfo
        /// untouched.
        /// </summary>
        private IEnumerator Stop(float fadeTime)
        {
            if (source.isPlaying)
            {
                IsFading = true;

                if (fadeTime > 0)
                {
                    yield return StartCoroutine(COROUTINE_NAME_FADE_OUT, fadeTime);
                }

                // Checked again after the fade, which spans frames.
                if (source != null)
                {
                    source.Stop();
                    source.volume = 0;
                }
                playingAudioClipInfo = null;

                IsFading = false;
            }
        }
        /// <summary>
        /// Writes straight to the AudioSource; a later Play or FadeIn may replace it.
        /// </summary>
        public void SetVolume(float volume)
        {
            if (source != null)
            {
                source.volume = volume;
            }
        }

        /// <summary>
        /// フェードアウト
        /// </summary>
        private IEnumerator FadeOut(float fadeTime)
        {
            // Fades from the current volume to 0; t grows by deltaTime / fadeTime each frame, so
            // fadeTime 2 at 60 fps moves t about 0.0083 per frame, about 120 frames.
            float currentVolume = source.volume;
            float speed = 1.0f / fadeTime;
            for (float t = 0.0f; t < 1.0f; t += Time.deltaTime * speed)
            {
                source.volume = Mathf.Lerp(currentVolume, 0, t);

                yield return null;
            }

            // The last loop step stops short of t = 1, so 0 is set explicitly.
            source.volume = 0;
        }

        /// <summary>
        /// フェードイン
        /// </summary>
        private IEnumerator FadeIn(float fadeTime)
        {
            // Rises from 0 to the playing type's volume, or to 1 when no entry is recorded, with
            // the same timing as FadeOut.
            float currentVolume = 0;
            float lastVolume = 1;

            if (playingAudioClipInfo != null)
            {
                lastVolume = VCSoundUtility.GetVolume(playingAudioClipInfo.type);
            }

            float speed = 1.0f / fadeTime;
            for (float t = 0.0f; t < 1.0f; t += Time.deltaTime * speed)
            {
                source.volume = Mathf.Lerp(currentVolume, lastVolume, t);
                yield return null;
            }

            // Ends exactly on the target volume.
            source.volume = lastVolume;
        }

        /// <summary>
        /// コルーチン中断
        /// </summary>
        public void ForceStop(float fadeTime)
        {
            // Halts any play, stop or fade coroutine started by name on this player, even
            // mid-fade, before the new Stop begins; with fadeTime 0 that Stop never yields and
            // finishes before this returns.
            StopCoroutine(COROUTINE_NAME_PLAY);
            StopCoroutine(COROUTINE_NAME_STOP);
            StopCoroutine(COROUTINE_NAME_FADE_OUT);
            StopCoroutine(COROUTINE_NAME_FADE_IN);

            StartCoroutine(COROUTINE_NAME_STOP, fadeTime);
        }

        public void SetMute(bool mute)
        {
            if (source != null)
            {
                source.mute = mute;
            }
        }

        /// <summary>
        /// False while no AudioSource has been assigned.
        /// </summary>
        public bool IsPlaying()
        {
            if (source != null)
            {
                return source.isPlaying;
            }

            return false;
        }
    }
}

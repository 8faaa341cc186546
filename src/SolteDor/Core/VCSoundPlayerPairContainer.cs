/*
 * Holds two VCSoundPlayer objects for one sound type and picks which one the next sound goes to. A
 * cross-fading BGM request fades out the current main player while the other player, now main,
 * starts the new clip, so the two overlap. Any other request reuses the main player, first
 * stopping it at once if it is mid-play or mid-stop. Stop, volume and mute calls go to both
 * players. main is the only state that changes after Initialize, and Play relies on Initialize
 * having created both players without checking for them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SolteDor.Core
{
    /// <summary>
    /// 再生用VCSoundPlayerペア
    /// </summary>
    public class VCSoundPlayerPairContainer
    {
        /// <summary>
        /// Names both the dictionary keys and the player objects.
        /// </summary>
        public enum PAIR
        {
            FIRST,
            SECOND
        }

        private Dictionary<PAIR, VCSoundPlayer> container;

        /// <summary>
        /// Player that receives plays; ChangeMain toggles it on each cross-fade.
        /// </summary>
        private PAIR main;

        public VCSoundPlayerPairContainer()
        {
            // Only prepares an empty map; players exist after Initialize.
            main = PAIR.FIRST;
            container = new Dictionary<PAIR, VCSoundPlayer>();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(Transform parent, VCSoundUtility.SoundType type)
        {
            foreach (PAIR pair in System.Enum.GetValues(typeof(PAIR)))
            {
                CreateVCSoundPlayer(pair, type, parent);
            }
        }

        private void CreateVCSoundPlayer(PAIR pair, VCSoundUtility.SoundType type, Transform parent)
        {
            // Each player is a new GameObject named type plus pair, such as "BGMFIRST", parented
            // under the given transform.
            container[pair] = new GameObject(type.ToString() + pair.ToString()).AddComponent<VCSoundPlayer>();
            container[pair].transform.parent = parent;

            container[pair].Initialize(true);
            // Starting volume and mute come from VCSoundUtility for this type.
            container[pair].SetVolume(VCSoundUtility.GetVolume(type));
            container[pair].SetMute(VCSoundUtility.GetMute(type));
        }

        /// <summary>
        /// 再生中であるか？
        /// </summary>
        public bool IsPlaying()
        {
            if (!NullCheck())
            {
                return false;
            }

            // True if either player is sounding, including one still fading out after a
            // cross-fade.
            foreach (PAIR pair in System.Enum.GetValues(typeof(PAIR)))
            {
                if (container[pair].IsPlaying())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 再生
        /// </summary>
        /// <param name="audioClipInfo"></param>
        public void Play(VCSoundManager.AudioClipInfo audioClipInfo)
        {
            // Cross-fade applies only to BGM whose option asks for it.
            if (audioClipInfo.type == VCSoundUtility.SoundType.BGM
                && audioClipInfo.option.isCrossFade)
            {
                //クロスフェード
                container[main].ForceStop(audioClipInfo.option.fadeTime);
                // Order matters: the old main is told to fade out before main flips, so the new
                // clip starts on the other player.
                ChangeMain();
                container[main].PlayAsync(audioClipInfo);
            }
            else
            {
                //通常
                if (container[main].IsFading)
                {
                    // Fade 0 makes the stop finish at once, before the new play begins on the same
                    // source.
                    container[main].ForceStop(0);
                }
                container[main].PlayAsync(audioClipInfo);
            }
        }

        /// <summary>
        /// 停止する
        /// </summary>
        public void Stop(float fadeTime)
        {
            if (!NullCheck())
            {
                return;
            }

            foreach (PAIR pair in System.Enum.GetValues(typeof(PAIR)))
            {
                // ForceStop on both also cancels any fade running on either.
                container[pair].ForceStop(fadeTime);
            }
        }

        /// <summary>
        /// ボリュームを設定する
        /// ボリュームは0.0～1.0の間で設定。
        /// </summary>
        /// <param name="volume"></param>
        public void SetVolume(float volume)
        {
            if (!NullCheck())
            {
                return;
            }

            foreach (PAIR pair in System.Enum.GetValues(typeof(PAIR)))
            {
                container[pair].SetVolume(volume);
            }
        }
        /// <summary>
        /// サウンドをミュートするかしないかの切り替えを行う。trueでミュートする。
        /// </summary>
        /// <param name="mute">ミュートを行うか。</param>
        public void SetMute(bool mute)
        {
            if (!NullCheck())
            {
                return;
            }

            foreach (PAIR pair in System.Enum.GetValues(typeof(PAIR)))
            {
                container[pair].SetMute(mute);
            }
        }

        /// <summary>
        /// True only when both entries exist and neither player has been destroyed, since Unity's
        /// == treats destroyed objects as null.
        /// </summary>
        public bool NullCheck()
        {
            foreach (PAIR pair in System.Enum.GetValues(typeof(PAIR)))
            {
                if (!container.ContainsKey(pair) || container[pair] == null)
                {
                    return false;
                }
            }
            return true;
        }

        public void ChangeMain()
        {
            switch (main)
            {
                case PAIR.FIRST:
                    main = PAIR.SECOND;
                    break;
                case PAIR.SECOND:
                    main = PAIR.FIRST;
                    break;
                default:
                    main = PAIR.FIRST;
                    break;
            }
        }
    }
}

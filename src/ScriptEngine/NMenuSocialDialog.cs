/*
 * Social menu panel whose buttons each hand work to another dialog or to the story engine and then
 * hide the menu. Singleton finds the scene instance on first use, and Start caches it and starts
 * hidden.
 */
using System;
using UnityEngine;

namespace ScriptEngine
{
	/// <summary>ソーシャルメニュー</summary>
	public class NMenuSocialDialog : MonoBehaviour
	{
        /// <summary>唯一のインスタンス</summary>
        private static NMenuSocialDialog _Instance;

        public GameObject ObjectPanel = null;

        /// <summary>Gets the singleton.</summary>
        /// <returns>The singleton.</returns>
        public static NMenuSocialDialog Singleton()
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<NMenuSocialDialog>();
            }
            return _Instance;
        }

        StoryHandler GetHandler()
        {
			return  StoryHandler.Singleton();
        }

        /// <summary>
        /// Pushes a changed progress object back to the engine through the story handler's
        /// Site2Engine link; the Auto, Fast and Back handlers change the handler's Progress first
        /// and then send it.
        /// </summary>
        void SendTextProgress(TextProgress p)
        {
            StoryHandler.Singleton().Site2Engine.OnReceiveTextProgress(p);
        }

        public bool IsShown()
        {
			return ObjectPanel.activeSelf;
        }

        private void Start()
		{
			Singleton();

			Hide();
		}

		/// <summary>すべてを表示する</summary>
		public void Show()
		{
			//何かわからんけど重なるとバグるから座標を移す
			ObjectPanel.transform.localPosition = new Vector3(0, 0, 0);
			ObjectPanel.SetActive(true);
		}

        /// <summary>すべてを隠す</summary>
        public void Hide()
        {
            ObjectPanel.SetActive(false);
        }

        /// <summary>オプションボタンが押された時</summary>
        public void OnPressOption()
        {
            // The option dialog receives the handler's current Setting; as in every handler, the
            // menu hides afterwards.
            NOptionSocialDialog.Singleton().Show(this.GetHandler().Setting);
            Hide();
        }

        /// <summary>回想(履歴)ボタンが押された時</summary>
        public void OnPressHistory()
        {
            NHistoryDialog.Singleton().Show(this.GetHandler().PlayerTextHistory);
            Hide();
        }

        /// <summary>AUTOボタンが押された時</summary>
        public void OnPressAuto()
        {
            TextProgress p = GetHandler().Progress;
            p.ChangeManual2Auto();
            this.SendTextProgress(p);
            Hide();
        }

        /// <summary>スキップボタンが押された時</summary>
        public void OnPressSkip()
        {
            // Whether every choice is filled is passed to the jump dialog's Show.
            bool choices = StoryHandler.Singleton().Player.AreAllChoicesFilled();
            NJumpDialog.Singleton().Show(choices);
            Hide();
        }

        /// <summary>早送りボタンが押された時</summary>
        public void OnPressFast()
        {
            TextProgress p = GetHandler().Progress;
            // Fast forward sets the speed to SKIP directly rather than calling a mode-change
            // method.
            p.CurrentSpeed = TextSpeed.SKIP;
            this.SendTextProgress(p);
            Hide();
        }

        /// <summary>もどるボタンが押された時</summary>
        public void OnPressBack()
        {
            TextProgress p = GetHandler().Progress;
            p.Change2Back();
            this.SendTextProgress(p);
            Hide();
        }

        /// <summary>マイページへ戻るボタンが押された時</summary>
        public void OnPressMypage()
        {
			// Leaving for the home page sends a FinishSetting with destination HOME to the engine.
			FinishSetting fs = new FinishSetting ();
			fs.Destination = FinishDestination.HOME;
			GetHandler().Site2Engine.OnReceiveFinishSetting(fs);
            Hide();
        }

	}
}

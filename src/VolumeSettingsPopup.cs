using UnityEngine;

public class VolumeSettingsPopup : MonoBehaviour
{
	/// <summary>
	/// TitleScene MainPart 音量調整スライダー
	/// </summary>
	private UISlider bgmSlider;
	
	/// <summary>
	/// TitleScene MainPart 音量調整スライダー
	/// </summary>
	private UISlider seSlider;
	
	/// <summary>
	/// TitleScene MainPart 音量調整スライダー
	/// </summary>
	private UISlider transitionVoiceSlider;
	
	/// <summary>
	/// Script 設定オブジェクト
	/// </summary>
	private ScriptEngine.PlaySetting playSetting;

	/// <summary>
	/// TransitionVoicePlayer 音量
	/// </summary>
	private float transitionVoiceVolume;

	/// <summary>
	/// スクリプト初期化時に実行されるkワードAwakeメソッド
	/// </summary>
	void Awake ()
	{
		transform.Find("TopLabel").GetComponent<UILabel>().text = Message.VolumeSettings;
		
		// スライダー取得
		bgmSlider = transform.Find("SliderGroup/BgmSlider").GetComponent<UISlider>();
		seSlider = transform.Find("SliderGroup/SeSlider").GetComponent<UISlider>();
		transitionVoiceSlider = transform.Find("SliderGroup/StartUpVoiceSlider").GetComponent<UISlider>();
		
		// 音量取得
		playSetting = ScriptEngine.PlaySetting.Load();
		// The transition voice volume is kept in PlayerPrefs under TransitionVoicePlayer's key,
		// apart from PlaySetting, and defaults to 0.5 when never saved.
		transitionVoiceVolume = PlayerPrefs.GetFloat(TransitionVoicePlayer.voiceVolumeKey, 0.5F);

		// スライダーの設定
		bgmSlider.value = playSetting.BgmVolume;
		seSlider.value = playSetting.SeVolume;
		transitionVoiceSlider.value = transitionVoiceVolume;
	}

	/// <summary>
	/// ×ボタンのクリック時の処理
	/// </summary>
	public void OnCloseButton()
	{
		// ポップアップ終了
		CommonPopupManager.ClosePopup();
	}
	
	/// <summary>
	/// Bgmのスライダー変更時の処理
	/// </summary>
	public void OnBgmSliderChange()
	{
		playSetting.BgmVolume = bgmSlider.value;
		// Each change is saved at once, so closing the popup needs no separate save step.
		playSetting.Save();
	}

	/// <summary>
	/// Seのスライダー変更時の処理
	/// </summary>
	public void OnSeSliderChange()
	{
		playSetting.SeVolume = seSlider.value;
		// The effect slider also sets the voice volume, so the two are always stored equal.
		playSetting.VoiceVolume = seSlider.value;
		playSetting.Save();
	}
	
	/// <summary>
	/// 遷移ボイススライダー変更時の処理
	/// </summary>
	public void OnTransitionVoiceSliderChange()
	{
		// Saved immediately so the value persists even if the popup is closed right after.
		PlayerPrefs.SetFloat(TransitionVoicePlayer.voiceVolumeKey, transitionVoiceSlider.value);
		PlayerPrefs.Save();
	}
}

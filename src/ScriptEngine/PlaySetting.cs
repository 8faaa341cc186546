using UnityEngine;

namespace ScriptEngine
{
/// <summary>
/// The player's play settings, kept in PlayerPrefs: play mode, BGM on/off, volumes and text speed.
/// </summary>
public class PlaySetting
{
    /// <summary>normal shows a story line by line with its pictures; novel scrolls it as text.</summary>
    public enum E_PlayMode { normal = 0, novel = 1 }

    const string KEY = "ScriptEngine.PlaySetting.";
    /// <summary>The voice volume stands where the touch-voice and album players read it.</summary>
    const string VOICE_VOLUME_KEY = "voice_volume";

    public E_PlayMode PlayMode { set; get; }
    public bool BgmOnOFf { set; get; }
    public float BgmVolume { set; get; }
    public float SeVolume { set; get; }
    public float VoiceVolume { set; get; }
    public TextSpeed Speed { set; get; }

    public PlaySetting() {
        PlayMode = E_PlayMode.normal;
        BgmOnOFf = true;
        BgmVolume = 0.5f;
        SeVolume = 0.5f;
        VoiceVolume = 0.5f;
        Speed = TextSpeed.MANUAL_NORMAL;
    }

    public static PlaySetting Load() {
        var s = new PlaySetting();
        s.PlayMode = (E_PlayMode)PlayerPrefs.GetInt(KEY + "PlayMode", (int)s.PlayMode);
        s.BgmOnOFf = PlayerPrefs.GetInt(KEY + "BgmOnOff", 1) != 0;
        s.BgmVolume = PlayerPrefs.GetFloat(KEY + "BgmVolume", s.BgmVolume);
        s.SeVolume = PlayerPrefs.GetFloat(KEY + "SeVolume", s.SeVolume);
        s.VoiceVolume = PlayerPrefs.GetFloat(VOICE_VOLUME_KEY, s.VoiceVolume);
        s.Speed = (TextSpeed)PlayerPrefs.GetInt(KEY + "Speed", (int)s.Speed);
        return s;
    }

    public void Save() {
        PlayerPrefs.SetInt(KEY + "PlayMode", (int)PlayMode);
        PlayerPrefs.SetInt(KEY + "BgmOnOff", BgmOnOFf ? 1 : 0);
        PlayerPrefs.SetFloat(KEY + "BgmVolume", BgmVolume);
        PlayerPrefs.SetFloat(KEY + "SeVolume", SeVolume);
        PlayerPrefs.SetFloat(VOICE_VOLUME_KEY, VoiceVolume);
        PlayerPrefs.SetInt(KEY + "Speed", (int)Speed);
        PlayerPrefs.Save();
    }
}
}

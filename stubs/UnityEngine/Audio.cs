// Stand-in for the engine's audio: clips keep their length, sources track play state over simulated time; no sound is made.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float[] data;
		// Resources.Load の空の音 (1 秒)
		internal AudioClip() : this("", 44100, 1, 44100) { }
		internal AudioClip(string name, int lengthSamples, int channels, int frequency) { this.name = name; samples = lengthSamples; this.channels = channels; this.frequency = frequency; }
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length => frequency > 0 ? (float)samples / frequency : 0f;
		public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;
		public bool preloadAudioData { get; set; } = true;
		public bool loadInBackground { get; set; }
		public bool ambisonic => false;
		public bool LoadAudioData() { if (loadState == AudioDataLoadState.Failed) return false; loadState = AudioDataLoadState.Loaded; return true; }
		public bool UnloadAudioData() { loadState = AudioDataLoadState.Unloaded; return true; }
		/// <summary>
		/// Leaves buf untouched and still returns true when SetData was never called; Unity fills
		/// buf from the clip's sample data.
		/// </summary>
		public bool GetData(float[] buf, int offsetSamples) { if (data != null) Array.Copy(data, Math.Min(offsetSamples, data.Length), buf, 0, Math.Min(buf.Length, Math.Max(0, data.Length - offsetSamples))); return true; }
		public bool SetData(float[] buf, int offsetSamples) { if (data == null) data = new float[samples * channels]; Array.Copy(buf, 0, data, offsetSamples, Math.Min(buf.Length, Math.Max(0, data.Length - offsetSamples))); return true; }
		public delegate void PCMReaderCallback(float[] data);
		public delegate void PCMSetPositionCallback(int position);
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip(name, lengthSamples, channels, frequency);
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback) => Create(name, lengthSamples, channels, frequency, stream);
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback) => Create(name, lengthSamples, channels, frequency, stream);

		// 音声ファイルの中身から長さを求める (WAV はヘッダ、MP3 はフレームの数から、分からなければ 1 秒; 空なら読み込み失敗)
		internal static AudioClip FromBytes(string name, byte[] d)
		{
			if (d == null || d.Length == 0) return new AudioClip(name, 0, 1, 44100) { loadState = AudioDataLoadState.Failed };
			if (d != null && d.Length >= 44 && d[0] == 'R' && d[1] == 'I' && d[2] == 'F' && d[3] == 'F' && d[8] == 'W' && d[9] == 'A')
			{
				int ch = 1, rate = 44100, bits = 16, dataLen = 0;
				for (int i = 12; i + 8 <= d.Length;)
				{
					string id = System.Text.Encoding.ASCII.GetString(d, i, 4);
					int len = BitConverter.ToInt32(d, i + 4);
					if (id == "fmt " && i + 24 <= d.Length) { ch = BitConverter.ToInt16(d, i + 10); rate = BitConverter.ToInt32(d, i + 12); bits = BitConverter.ToInt16(d, i + 22); }
					else if (id == "data") { dataLen = Math.Min(len, d.Length - i - 8); break; }
					if (len < 0) break;
					i += 8 + len + (len & 1);
				}
				int bps = Math.Max(1, ch * bits / 8);
				return new AudioClip(name, dataLen / bps, Math.Max(1, ch), Math.Max(1, rate));
			}
			float mp3 = Mp3Seconds(d);
			if (mp3 > 0) return new AudioClip(name, (int)(mp3 * 44100), 2, 44100);
			return new AudioClip(name, 44100, 1, 44100);
		}

		static readonly int[] mp3Rates = { 44100, 48000, 32000 };
		static readonly int[] mp3Kbps = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
		static float Mp3Seconds(byte[] d)
		{
			if (d == null) return 0;
			int i = 0;
			if (d.Length > 10 && d[0] == 'I' && d[1] == 'D' && d[2] == '3') i = 10 + ((d[6] & 0x7F) << 21 | (d[7] & 0x7F) << 14 | (d[8] & 0x7F) << 7 | (d[9] & 0x7F));
			double secs = 0; int frames = 0;
			while (i + 4 <= d.Length)
			{
				// MPEG1 Layer III のフレームだけ数える
				if (d[i] == 0xFF && (d[i + 1] & 0xFE) == 0xFA)
				{
					int br = (d[i + 2] >> 4) & 0xF, sr = (d[i + 2] >> 2) & 3, pad = (d[i + 2] >> 1) & 1;
					if (br == 0 || br == 15 || sr == 3) { i++; continue; }
					int rate = mp3Rates[sr];
					int len = 144000 * mp3Kbps[br] / rate + pad;
					secs += 1152.0 / rate; frames++; i += len;
				}
				else i++;
			}
			return frames > 0 ? (float)secs : 0;
		}
	}

	public class AudioSource : Behaviour
	{
		enum State { Stopped, Playing, Paused }
		State state;
		float startTime, pausedPos, oneShotEnd;
		AudioClip _clip;

		public AudioClip clip { get => _clip; set { if (!ReferenceEquals(_clip, value)) Stop(); _clip = value; } }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public float spatialBlend { get; set; }
		public float panStereo { get; set; }
		public bool ignoreListenerPause { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public bool bypassEffects { get; set; }

		/// <summary>
		/// Negative pitch is taken by its size, so time runs forward; Unity plays backwards at
		/// negative pitch.
		/// </summary>
		float Rate => Math.Max(Math.Abs(pitch), 1e-4f);
		float Elapsed => state == State.Paused ? pausedPos : state == State.Playing ? (Time.time - startTime) * Rate : 0f;
		float ClipLength => _clip != null ? _clip.length : 0f;

		public bool isPlaying
		{
			get
			{
				if (Time.time < oneShotEnd) return true;
				if (state != State.Playing || _clip == null) return false;
				return loop || Elapsed < ClipLength;
			}
		}
		public float time
		{
			get { float e = Elapsed, l = ClipLength; if (l <= 0) return 0; return loop ? e % l : Math.Min(e, l); }
			set { if (state == State.Paused) pausedPos = value; else startTime = Time.time - value / Rate; }
		}
		public int timeSamples { get => _clip != null ? (int)(time * _clip.frequency) : 0; set { if (_clip != null) time = (float)value / _clip.frequency; } }

		public void Play() { if (_clip == null) return; state = State.Playing; startTime = Time.time; }
		public void Play(ulong delay) => PlayDelayed(delay / 44100f);
		public void PlayDelayed(float delay) { if (_clip == null) return; state = State.Playing; startTime = Time.time + delay; }
		/// <summary>
		/// Starts now, ignoring the scheduled DSP time that Unity waits for.
		/// </summary>
		public void PlayScheduled(double t) => Play();
		public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1f);
		public void PlayOneShot(AudioClip c, float volumeScale) { if (c == null) return; oneShotEnd = Math.Max(oneShotEnd, Time.time + c.length / Rate); }
		public void Stop() { state = State.Stopped; oneShotEnd = 0; }
		public void Pause() { if (state == State.Playing) { pausedPos = Elapsed; state = State.Paused; } }
		public void UnPause() { if (state == State.Paused) { state = State.Playing; startTime = Time.time - pausedPos / Rate; } }
		/// <summary>
		/// Empty here; Unity makes a temporary object at position that plays the clip and is then
		/// destroyed.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}

// Stand-in for the download server's art and sound: blank placeholder files made at request time.
using System;
using System.IO;
using System.Text;

namespace GameServer
{
	public static class Placeholder
	{
		/// <summary>A 1x1 white PNG.</summary>
		public static readonly byte[] Png = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");

		/// <summary>0.1 s of silence, 8 kHz mono 8-bit PCM WAV.</summary>
		public static readonly byte[] Wav = MakeWav(800);

		static byte[] MakeWav(int samples)
		{
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write(Encoding.ASCII.GetBytes("RIFF"));
			w.Write(36 + samples);
			w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			w.Write(16);
			w.Write((short)1);
			w.Write((short)1);
			w.Write(8000);
			w.Write(8000);
			w.Write((short)1);
			w.Write((short)8);
			w.Write(Encoding.ASCII.GetBytes("data"));
			w.Write(samples);
			for (int i = 0; i < samples; i++) w.Write((byte)128);
			w.Flush();
			return ms.ToArray();
		}
	}
}

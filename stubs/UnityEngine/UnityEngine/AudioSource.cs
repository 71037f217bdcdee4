// Stand-in for the Unity engine: AudioSource and AudioClip (nothing is heard; play state follows the clip's length).
using System.IO;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		/// <summary>Seconds: read from a WAV file's header; other sound files count 0.</summary>
		public float length { get; }

		internal static AudioClip Load(string file, string name)
		{
			byte[] d = File.ReadAllBytes(file);
			float seconds = 0f;
			if (d.Length >= 12 && System.Text.Encoding.ASCII.GetString(d, 0, 4) == "RIFF" && System.Text.Encoding.ASCII.GetString(d, 8, 4) == "WAVE")
			{
				int byteRate = 0;
				for (int pos = 12; pos + 8 <= d.Length;)
				{
					string id = System.Text.Encoding.ASCII.GetString(d, pos, 4);
					int size = System.BitConverter.ToInt32(d, pos + 4);
					if (id == "fmt " && pos + 20 <= d.Length) byteRate = System.BitConverter.ToInt32(d, pos + 16);
					if (id == "data" && byteRate > 0) seconds = (float)size / byteRate;
					pos += 8 + size + (size & 1);
				}
			}
			return new AudioClip(name, seconds);
		}
	}

	/// <summary>
	/// Playing lasts from Play to Stop, or for a clip without loop until its length has passed
	/// (unscaled time; the time between Pause and UnPause does not count).
	/// </summary>
	public sealed class AudioSource : Behaviour
	{
		private bool m_Playing;
		private bool m_Paused;
		private float m_StartTime;
		private float m_PauseTime;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }

		public bool isPlaying => m_Playing && !m_Paused && (loop || (clip != null && Time.unscaledTime - m_StartTime < clip.length));

		public void Play()
		{
			m_Playing = true;
			m_Paused = false;
			m_StartTime = Time.unscaledTime;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
		}

		public void Pause()
		{
			if (!m_Playing || m_Paused) return;
			m_Paused = true;
			m_PauseTime = Time.unscaledTime;
		}

		public void UnPause()
		{
			if (!m_Paused) return;
			m_Paused = false;
			m_StartTime += Time.unscaledTime - m_PauseTime;
		}
	}
}

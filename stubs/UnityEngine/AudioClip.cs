// Stand-in for Unity's UnityEngine.AudioClip (engine stand-in; sample data kept in memory, never played aloud).
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private float[] m_Data = new float[0];

		private AudioClip()
		{
		}

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }

		/// <summary>Length in seconds.</summary>
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			if (lengthSamples <= 0)
			{
				throw new ArgumentException("Length of created clip must be larger than 0");
			}
			if (channels <= 0)
			{
				throw new ArgumentException("Number of channels in created clip must be greater than 0");
			}
			if (frequency <= 0)
			{
				throw new ArgumentException("Frequency in created clip must be greater than 0");
			}
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples;
			clip.channels = channels;
			clip.frequency = frequency;
			clip.m_Data = new float[lengthSamples * channels];
			return clip;
		}

		/// <summary>Writes interleaved samples starting at sample frame offsetSamples (wrapping at the end of the clip).</summary>
		public bool SetData(float[] data, int offsetSamples)
		{
			if (data == null || offsetSamples < 0 || offsetSamples >= samples)
			{
				return false;
			}
			int start = offsetSamples * channels;
			for (int i = 0; i < data.Length; i++)
			{
				m_Data[(start + i) % m_Data.Length] = data[i];
			}
			return true;
		}

		/// <summary>Reads interleaved samples starting at sample frame offsetSamples (wrapping at the end of the clip).</summary>
		public bool GetData(float[] data, int offsetSamples)
		{
			if (data == null || offsetSamples < 0 || offsetSamples >= samples)
			{
				return false;
			}
			int start = offsetSamples * channels;
			for (int i = 0; i < data.Length; i++)
			{
				data[i] = m_Data[(start + i) % m_Data.Length];
			}
			return true;
		}
	}
}

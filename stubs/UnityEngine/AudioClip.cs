// Stand-in for Unity's UnityEngine.AudioClip (engine stand-in; its length and format only: nothing plays or reads the samples, so none are kept).
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private AudioClip()
		{
		}

		public int samples { get; private set; }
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
			clip.frequency = frequency;
			return clip;
		}

		/// <summary>Accepts interleaved samples starting at sample frame offsetSamples (false for no data or an offset outside the clip).</summary>
		public bool SetData(float[] data, int offsetSamples)
		{
			return data != null && offsetSamples >= 0 && offsetSamples < samples;
		}
	}
}

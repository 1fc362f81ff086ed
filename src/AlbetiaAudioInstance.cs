/*
 * Turns .wav bytes into an AudioClip on a new game object with its own AudioSource, and passes
 * play, pause, resume and stop on to that source. ConstructNewInstance parses with ReadWav, logs
 * any failure instead of throwing, and calls onReady either way, so a caller waiting on it always
 * goes on.
 */
using System;
using System.IO;
using UnityEngine;

namespace Albetia
{
	/// <summary>
	/// The audio twin of AlbetiaVideoInstance: a clip made from the bytes of a .wav file (PCM 8 or
	/// 16 bit, or 32 bit float), played through its own AudioSource.
	/// </summary>
	public class AlbetiaAudioInstance : MonoBehaviour
	{
		private AudioSource source;

		/// <summary>
		/// onReady runs once the clip can play; data that is no .wav file gives an instance without
		/// a clip, whose calls do nothing.
		/// </summary>
		public static AlbetiaAudioInstance ConstructNewInstance(byte[] data, string name, Action onReady)
		{
			GameObject go = new GameObject("AlbetiaAudioInstance_" + name);
			AlbetiaAudioInstance instance = go.AddComponent<AlbetiaAudioInstance>();
			instance.source = go.AddComponent<AudioSource>();

			try
			{
				instance.source.clip = ReadWav(data, name);
			}
			catch (Exception e)
			{
				Debug.LogError("AlbetiaAudioInstance:ConstructNewInstance:Invalid Audio: " + name + " " + e.Message);
			}

			// onReady runs before the method returns, so the callback cannot yet use the returned
			// instance.
			if (onReady != null)
			{
				onReady();
			}

			return instance;
		}

		private static AudioClip ReadWav(byte[] data, string name)
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
			{
				if (new string(reader.ReadChars(4)) != "RIFF")
				{
					throw new InvalidDataException("not a RIFF file");
				}

				reader.ReadInt32();

				if (new string(reader.ReadChars(4)) != "WAVE")
				{
					throw new InvalidDataException("not a WAVE file");
				}

				int format = 0, channels = 0, frequency = 0, bits = 0;

				// Chunks are read until data; input that ends first makes BinaryReader throw,
				// which the constructor logs.
				while (true)
				{
					string chunk = new string(reader.ReadChars(4));
					int size = reader.ReadInt32();

					if (chunk == "fmt ")
					{
						format = reader.ReadInt16();
						channels = reader.ReadInt16();
						frequency = reader.ReadInt32();
						// Skips the byte rate and block align.
						reader.ReadBytes(6);
						bits = reader.ReadInt16();
						// An 18-byte fmt chunk leaves 2 bytes to skip here.
						reader.ReadBytes(size - 16);
					}
					else if (chunk == "data")
					{
						// count covers all channels: 8820 bytes of 16-bit stereo give 4410
						// samples, so 2205 per channel below.
						int count = size / (bits / 8);
						float[] samples = new float[count];

						for (int i = 0; i < count; i++)
						{
							if (format == 3 && bits == 32)
							{
								samples[i] = reader.ReadSingle();
							}
							else if (format == 1 && bits == 16)
							{
								samples[i] = reader.ReadInt16() / 32768.0f;
							}
							else if (format == 1 && bits == 8)
							{
								// 8-bit samples are unsigned around 128: 0 gives -1, 128 gives 0.
								samples[i] = (reader.ReadByte() - 128) / 128.0f;
							}
							else
							{
								throw new InvalidDataException("unsupported format " + format + "/" + bits);
							}
						}

						AudioClip clip = AudioClip.Create(name, count / channels, channels, frequency, false);
						clip.SetData(samples, 0);
						return clip;
					}
					else
					{
						// Chunks are padded to an even length, so a size of 7 skips 8 bytes.
						reader.ReadBytes(size + (size & 1));
					}
				}
			}
		}

		public void Play()
		{
			if (source.clip != null)
			{
				source.Play();
			}
		}

		public void Pause()
		{
			source.Pause();
		}

		public void Resume()
		{
			source.UnPause();
		}

		public void Stop()
		{
			source.Stop();
		}

		public void Restart()
		{
			Stop();
			Play();
		}
	}
}

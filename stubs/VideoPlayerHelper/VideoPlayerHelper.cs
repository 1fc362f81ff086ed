// Stand-in for the native video plugin's VideoPlayerHelper (a plain stand-in: a state machine over a real local file, position advancing with game time; no decoding;
// each change of state prints a line: Video: <file> <state> <position>/<duration>).
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public class VideoPlayerHelper
{
	public enum MediaState
	{
		NOT_READY,
		READY,
		PLAYING,
		PLAYING_FULLSCREEN,
		PAUSED,
		REACHED_END,
		ERROR
	}

	public enum MediaType
	{
		ON_TEXTURE_FULLSCREEN
	}

	private bool initialized;
	private MediaState state = MediaState.NOT_READY;
	private bool loadPending;
	private MediaState loadOutcome;
	private float position;
	private float playStartTime;

	/// <summary>The file loaded now, or null.</summary>
	public string LoadedPath { get; private set; }

	/// <summary>Seconds from the MP4 movie header, or -1 when unknown (then the video never ends).</summary>
	public float Duration { get; private set; }

	public VideoPlayerHelper()
	{
		Duration = -1f;
	}

	public bool Init()
	{
		initialized = true;
		return true;
	}

	/// <summary>
	/// Starts loading a local file. The first status poll afterwards still reports NOT_READY; from
	/// the next one on the state is READY when the file exists, else ERROR.
	/// </summary>
	public bool Load(string path, MediaType type, bool playOnTexture, float seekPosition)
	{
		if (!initialized)
		{
			return false;
		}

		bool exists = !string.IsNullOrEmpty(path) && File.Exists(path);
		LoadedPath = path;
		Duration = exists ? ReadMp4Duration(path) : -1f;
		position = Math.Max(0f, seekPosition);
		State = MediaState.NOT_READY;
		loadOutcome = exists ? MediaState.READY : MediaState.ERROR;
		loadPending = true;
		return exists;
	}

	public bool Unload()
	{
		State = MediaState.NOT_READY;
		loadPending = false;
		LoadedPath = null;
		Duration = -1f;
		position = 0f;
		return true;
	}

	public MediaState GetStatus()
	{
		return Refresh();
	}

	/// <summary>Returns the state; PLAYING turns into REACHED_END once the position passes a known duration.</summary>
	public MediaState UpdateVideoData()
	{
		return Refresh();
	}

	public bool SetVideoTextureID(int textureId)
	{
		return true;
	}

	/// <summary>Plays from seekPosition (a negative one keeps the current position).</summary>
	public bool Play(bool fullScreen, float seekPosition)
	{
		if (!IsLoaded())
		{
			return false;
		}

		if (seekPosition >= 0f)
		{
			position = Clamp(seekPosition);
		}
		else if (state == MediaState.REACHED_END)
		{
			position = 0f;
		}
		else
		{
			position = GetCurrentPosition();
		}

		playStartTime = Time.time;
		State = fullScreen ? MediaState.PLAYING_FULLSCREEN : MediaState.PLAYING;
		return true;
	}

	public bool Pause()
	{
		if (!IsPlaying())
		{
			return false;
		}

		position = GetCurrentPosition();
		State = MediaState.PAUSED;
		return true;
	}

	public bool Stop()
	{
		if (!IsLoaded())
		{
			return false;
		}

		position = 0f;
		State = MediaState.READY;
		return true;
	}

	public bool SeekTo(float seconds)
	{
		if (!IsLoaded())
		{
			return false;
		}

		position = Clamp(Math.Max(0f, seconds));
		playStartTime = Time.time;
		return true;
	}

	public float GetCurrentPosition()
	{
		if (IsPlaying())
		{
			return Clamp(position + (Time.time - playStartTime));
		}
		return position;
	}

	public bool SetVolume(float volume)
	{
		return true;
	}

	private MediaState Refresh()
	{
		if (loadPending)
		{
			// the first poll after Load: the load completes now and is seen from the next poll on
			State = loadOutcome;
			loadPending = false;
				return MediaState.NOT_READY;
		}

		if (IsPlaying() && Duration >= 0f && position + (Time.time - playStartTime) >= Duration)
		{
			position = Duration;
			State = MediaState.REACHED_END;
			}

		return state;
	}

	// Every change of state goes through here and prints its line.
	private MediaState State
	{
		set
		{
			MediaState old = state;
			state = value;

			if (old != value)
			{
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Video: {0} {1} {2:0.0}/{3:0.0}", Path.GetFileName(LoadedPath), state, GetCurrentPosition(), Duration));
			}
		}
	}

	private bool IsPlaying()
	{
		return state == MediaState.PLAYING || state == MediaState.PLAYING_FULLSCREEN;
	}

	private bool IsLoaded()
	{
		return !loadPending && state != MediaState.NOT_READY && state != MediaState.ERROR;
	}

	private float Clamp(float seconds)
	{
		return Duration >= 0f && seconds > Duration ? Duration : seconds;
	}

	/// <summary>Reads timescale and duration from the 'mvhd' box inside 'moov'; -1 when absent.</summary>
	private static float ReadMp4Duration(string path)
	{
		try
		{
			using (FileStream stream = File.OpenRead(path))
			using (BinaryReader reader = new BinaryReader(stream))
			{
				long moovEnd;
				if (!FindBox(reader, stream.Length, "moov", out moovEnd))
				{
					return -1f;
				}

				long mvhdEnd;
				if (!FindBox(reader, moovEnd, "mvhd", out mvhdEnd))
				{
					return -1f;
				}

				int version = reader.ReadByte();
				reader.ReadBytes(3);
				ulong timescale;
				ulong duration;
				bool unknown;

				if (version == 1)
				{
					reader.ReadBytes(16);
					timescale = ReadUInt(reader, 4);
					duration = ReadUInt(reader, 8);
					unknown = duration == ulong.MaxValue;
				}
				else
				{
					reader.ReadBytes(8);
					timescale = ReadUInt(reader, 4);
					duration = ReadUInt(reader, 4);
					unknown = duration == uint.MaxValue;
				}

				if (timescale == 0 || unknown)
				{
					return -1f;
				}
				return (float)((double)duration / timescale);
			}
		}
		catch (IOException)
		{
			return -1f;
		}
		catch (UnauthorizedAccessException)
		{
			return -1f;
		}
	}

	// Walks boxes from the current offset up to end; on a match the stream stands at the box's
	// content and boxEnd is where the box ends.
	private static bool FindBox(BinaryReader reader, long end, string type, out long boxEnd)
	{
		Stream stream = reader.BaseStream;
		boxEnd = 0;

		while (stream.Position + 8 <= end)
		{
			long start = stream.Position;
			ulong size = ReadUInt(reader, 4);
			string boxType = Encoding.ASCII.GetString(reader.ReadBytes(4));
			long headerSize = 8;

			if (size == 1)
			{
				size = ReadUInt(reader, 8);
				headerSize = 16;
			}
			else if (size == 0)
			{
				size = (ulong)(end - start);
			}

			if (size < (ulong)headerSize || start + (long)size > end)
			{
				return false;
			}

			if (boxType == type)
			{
				boxEnd = start + (long)size;
				return true;
			}

			stream.Position = start + (long)size;
		}

		return false;
	}

	private static ulong ReadUInt(BinaryReader reader, int bytes)
	{
		ulong value = 0;
		for (int i = 0; i < bytes; i++)
		{
			int b = reader.BaseStream.ReadByte();
			if (b < 0)
			{
				throw new EndOfStreamException();
			}
			value = (value << 8) | (uint)b;
		}
		return value;
	}
}

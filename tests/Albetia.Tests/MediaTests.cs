/*
 * Tests video and audio playback against content served from a per-test temp folder. The
 * constructor creates the CMSApplication pointing at the server with project 9010. Videos are
 * loaded through AlbetiaContentCache.Request from ID/Type/Video records and then spawned, while
 * audio goes through legacy array-shaped ObjectAudio records, FetchAPI and SpawnVisual. Mp4 writes
 * a minimal movie whose mvhd duration sets the clip length, and Wav writes silent PCM of a given
 * length. Playback is observed through the one shared VideoPlayerHelper, the RENDERING_KEY float
 * on a plane's material, and the AudioSource.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Albetia.Tests
{
	/// <summary>
	/// Video and audio playback: content served by the CMS stand-in from a temp folder, a movie made
	/// of 'ftyp' + 'moov/mvhd' boxes (the video plugin stand-in reads its length there) and a PCM .wav.
	/// </summary>
	public class MediaTests : StandInTest
	{
		private readonly string contentRoot;
		private readonly CmsServer.Server server;

		public MediaTests()
		{
			contentRoot = Path.Combine(Path.GetTempPath(), "albetia-media-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(contentRoot);
			server = new CmsServer.Server(contentRoot);
			server.Start();

			// The scene's CMSApplication, its inspector fields set before Instance is first read;
			// set again after that read, which may load Resources/ProjectData over them.
			CMSApplication app = new GameObject("CMSApplication").AddComponent<CMSApplication>();
			app.baseApiURL = server.BaseUrl.TrimEnd('/');
			app.projectID = 9010;
			// Besides checking that the scene's component is the singleton, this is the first read
			// of Instance that the comment above refers to.
			Assert.Same(app, CMSApplication.Instance);
			app.baseApiURL = server.BaseUrl.TrimEnd('/');
		}

		/// <summary>
		/// Deleting DataPath removes the clips saved there, such as Clip1031.mp4.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			server.Stop();
			Directory.Delete(contentRoot, true);
			Directory.Delete(DataPath, true);
		}

		/// <summary>
		/// A single player serves every video, so its status and LoadedPath describe whichever
		/// stream currently holds it.
		/// </summary>
		private static VideoPlayerHelper Player
		{
			get { return AlbetiaVideoPlayer.Instance.Player; }
		}

		[Fact]
		public void VideoObjectIsSavedOnceKeyedAndPlays()
		{
			byte[] movie = WriteVideo(1001, 2001, "Clip1001", 2000);
			WriteVideoRecord(1002, 2001, "Clip1001");

			GameObject plane = LoadVideo(1001).Spawn();
			Material material = plane.GetComponent<Renderer>().sharedMaterial;
			Assert.Equal("Albetia/ChromaKey", material.shader.name);
			// The colour comes from ChromaKeyHex ff0000, and Slope 0.25 and Threshold 0.75 come
			// straight from the record written by WriteVideoRecord.
			Assert.Equal(new Color(1f, 0f, 0f, 1f), material.GetColor(AlbetiaVideoInstance.MASK_KEY));
			Assert.Equal(0.25f, material.GetFloat(AlbetiaVideoInstance.SLOPE_KEY));
			Assert.Equal(0.75f, material.GetFloat(AlbetiaVideoInstance.THRESHOLD_KEY));
			Assert.NotNull(material.mainTexture);

			RunUntil(() => Rendering(plane));
			Assert.Equal(VideoPlayerHelper.MediaState.PLAYING, Player.GetStatus());
			string saved = Path.GetFullPath(Player.LoadedPath);
			// The movie is saved as a file directly inside DataPath, with the exact bytes that
			// were served.
			Assert.Equal(Path.GetFullPath(DataPath), Path.GetDirectoryName(saved));
			Assert.Equal(movie, File.ReadAllBytes(saved));
			float at = Player.GetCurrentPosition();
			Engine.RunSeconds(0.25f);
			Assert.True(Player.GetCurrentPosition() > at);

			// another record of the same movie shares the saved file (not written again) and its material
			File.WriteAllBytes(saved, new byte[] { 1 });
			GameObject other = LoadVideo(1002).Spawn();
			Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(saved));
			Assert.Single(UnityEngine.Object.FindObjectsOfType<AlbetiaVideoInstance>());
			Assert.Same(material, other.GetComponent<Renderer>().sharedMaterial);
		}

		[Fact]
		public void LosingTheMarkerPausesTheVideoAndFindingItResumes()
		{
			WriteVideo(1020, 2020, "Clip1020", 5000);
			GameObject plane = StartVideo(1020);
			Engine.RunSeconds(0.5f);

			// Deactivating the plane stands for losing its marker; the position read right after
			// must not move while paused.
			plane.SetActive(false);
			float held = Player.GetCurrentPosition();
			Engine.RunSeconds(0.5f);
			Assert.Equal(VideoPlayerHelper.MediaState.PAUSED, Player.GetStatus());
			Assert.Equal(held, Player.GetCurrentPosition());

			plane.SetActive(true);
			Engine.RunSeconds(0.5f);
			Assert.Equal(VideoPlayerHelper.MediaState.PLAYING, Player.GetStatus());
			// After 0.5 s of play, the position is allowed 0.05 s either way.
			Assert.InRange(Player.GetCurrentPosition(), held + 0.45f, held + 0.55f);
		}

		[Fact]
		public void VideoRestartsAtItsEnd()
		{
			WriteVideo(1003, 2003, "Clip1003", 1000);
			StartVideo(1003);

			float last = Player.GetCurrentPosition();
			// The record's PlayState is loop, so a position lower than the last sample marks the
			// wrap at the end of the 1000 ms clip.
			RunUntil(() =>
			{
				float now = Player.GetCurrentPosition();
				bool restarted = now < last;
				last = now;
				return restarted;
			});

			Assert.Equal(VideoPlayerHelper.MediaState.PLAYING, Player.GetStatus());
			Engine.RunSeconds(0.25f);
			// After the wrap, 0.25 s of play should leave the position between 0.2 and 0.5 s.
			Assert.InRange(Player.GetCurrentPosition(), 0.2f, 0.5f);
		}

		/// <summary>
		/// The spawned copy asks to resume as it is enabled; the last request before the stream is
		/// ready is the one that happens (a lost request would show as the other outcome).
		/// </summary>
		[Theory]
		[InlineData(1011, "Play", true)]
		[InlineData(1012, "Resume", true)]
		[InlineData(1013, "Restart", true)]
		[InlineData(1014, "Pause", false)]
		[InlineData(1015, "Stop", false)]
		public void RequestBeforeTheVideoIsReadyHappensOnceItIs(int id, string request, bool plays)
		{
			byte[] movie = WriteVideo(id, id + 1000, "Clip" + id, 5000);
			GameObject plane = LoadVideo(id).Spawn();
			AlbetiaVideoController controller = plane.GetComponent<AlbetiaVideoController>();

			// For the playing cases a Stop is sent first, so a play request only wins if it is the
			// last request, not merely a leftover.
			if (plays)
			{
				controller.Stop();
			}

			switch (request)
			{
				case "Play": controller.Play(); break;
				case "Resume": controller.Resume(); break;
				case "Restart": controller.Restart(); break;
				case "Pause": controller.Pause(); break;
				case "Stop": controller.Stop(); break;
			}

			Engine.RunFrames(60);
			// Each case uses its own File id (id + 1000), so matching bytes show that this case's
			// stream is the one loaded.
			Assert.Equal(movie, File.ReadAllBytes(Player.LoadedPath));
			Assert.Equal(plays, Player.GetStatus() == VideoPlayerHelper.MediaState.PLAYING);
			// a paused video shows its frame, a stopped one nothing
			Assert.Equal(request != "Stop", Rendering(plane));
		}

		[Fact]
		public void OnlyOneVideoStreamPlaysAtATime()
		{
			byte[] firstMovie = WriteVideo(1031, 2031, "Clip1031", 5000);
			byte[] secondMovie = WriteVideo(1032, 2032, "Clip1032", 6000);
			WriteVideo(1033, 2033, "Clip1033", 5000);
			GameObject first = StartVideo(1031);

			// a video whose saved file is gone errors and lets the next one load
			VisualObject gone = LoadVideo(1033);
			File.Delete(Path.Combine(DataPath, "Clip1033.mp4"));
			gone.Spawn();
			Engine.RunFrames(10);
			GameObject second = LoadVideo(1032).Spawn();
			RunUntil(() => Rendering(second));
			Assert.False(Rendering(first));
			Assert.Equal(secondMovie, File.ReadAllBytes(Player.LoadedPath));
			Assert.Equal(VideoPlayerHelper.MediaState.PLAYING, Player.GetStatus());

			// the first marker lost and found again takes the stream back
			second.SetActive(false);
			first.SetActive(false);
			// a caller reusing the unloaded instance is told once its stream is ready again
			bool ready = false;
			// Called with the first movie while its plane is inactive, so the callback only fires
			// once the stream is ready again after the plane comes back.
			AlbetiaVideoInstance.ConstructNewInstance(firstMovie, "Clip1031", "mp4", () => ready = true);
			first.SetActive(true);
			RunUntil(() => Rendering(first));
			Assert.True(ready);
			Assert.False(Rendering(second));
			Assert.Equal(firstMovie, File.ReadAllBytes(Player.LoadedPath));
			Assert.Equal(VideoPlayerHelper.MediaState.PLAYING, Player.GetStatus());

			// the first marker found again while the second's stream is still loading keeps it
			second.SetActive(true);
			// One frame lets the second stream begin loading before the first marker is lost and
			// found again.
			Engine.RunFrames(1);
			first.SetActive(false);
			first.SetActive(true);
			Engine.RunSeconds(1.0f);
			Assert.True(Rendering(first));
			Assert.False(Rendering(second));
			Assert.Equal(firstMovie, File.ReadAllBytes(Player.LoadedPath));
		}

		[Fact]
		public void AppInBackgroundPausesMediaAndBackResumesIt()
		{
			WriteVideo(1041, 2041, "Clip1041", 5000);
			WriteAudio(1042, 2042, "Tune1042", 5.0f);
			StartVideo(1041);
			AudioSource speaker = LoadAudio(1042).GetComponent<AudioSource>();
			Assert.True(speaker.isPlaying);

			// The app going to the background pauses both the video player and the AudioSource
			// within 0.5 s, and coming back resumes both.
			Engine.SetApplicationPaused(true);
			Engine.RunSeconds(0.5f);
			Assert.Equal(VideoPlayerHelper.MediaState.PAUSED, Player.GetStatus());
			Assert.False(speaker.isPlaying);

			Engine.SetApplicationPaused(false);
			Engine.RunSeconds(0.5f);
			Assert.Equal(VideoPlayerHelper.MediaState.PLAYING, Player.GetStatus());
			Assert.True(speaker.isPlaying);
		}

		[Fact]
		public void AudioObjectPlaysPausesResumesRestartsAndStops()
		{
			WriteAudio(1051, 2051, "Tune1051", 2.0f);
			AlbetiaAudioInstance audio = LoadAudio(1051);
			AudioSource speaker = audio.GetComponent<AudioSource>();
			AlbetiaAudioController controller = UnityEngine.Object.FindObjectOfType<AlbetiaAudioController>();
			// Wav(2.0f) holds 16000 samples at 8 kHz, which gives a 2.0 s clip.
			Assert.Equal(2.0f, speaker.clip.length);
			Assert.True(speaker.isPlaying);

			Engine.RunSeconds(0.5f);
			controller.Pause();
			float held = speaker.time;
			Engine.RunSeconds(0.5f);
			Assert.False(speaker.isPlaying);
			Assert.Equal(held, speaker.time);

			controller.Resume();
			Engine.RunSeconds(0.25f);
			Assert.True(speaker.isPlaying);
			// Resume continues from the held time, so 0.25 s of play lands within 0.05 s of held +
			// 0.25.
			Assert.InRange(speaker.time, held + 0.2f, held + 0.3f);

			controller.Restart();
			Engine.RunSeconds(0.25f);
			Assert.True(speaker.isPlaying);
			Assert.InRange(speaker.time, 0.2f, 0.3f);

			controller.Stop();
			Engine.RunSeconds(0.25f);
			Assert.False(speaker.isPlaying);
			// Unlike Pause, Stop also rewinds the time to zero.
			Assert.Equal(0f, speaker.time);
		}

		// ---- helpers ----

		private static bool Rendering(GameObject plane)
		{
			// A plane counts as showing video only while its material's RENDERING_KEY float is
			// above zero.
			return plane.GetComponent<Renderer>().sharedMaterial.GetFloat(AlbetiaVideoInstance.RENDERING_KEY) > 0f;
		}

		private static VisualObject LoadVideo(int id)
		{
			VisualObject loaded = null;
			// The request completes over later frames, so RunUntil drives the engine until the
			// callback has set the object.
			AlbetiaContentCache.Instance.Request(id, v => loaded = v);
			RunUntil(() => loaded != null);
			return loaded;
		}

		private static GameObject StartVideo(int id)
		{
			GameObject plane = LoadVideo(id).Spawn();
			RunUntil(() => Rendering(plane));
			return plane;
		}

		/// <summary>The legacy path: the ObjectAudio record, its File, the .wav, the spawned controller.</summary>
		private static AlbetiaAudioInstance LoadAudio(int id)
		{
			StreamObject loaded = null;
			CMSApplication.Instance.ApplicationData.AddCallback(APIEndpointType.ARContent, id, o => loaded = o);
			CMSApplication.Instance.Fetcher.FetchAPI(APIEndpointType.ARContent, id, AlbetiaWWWTaskManager.TaskType.STATIC_PREFETCH);
			RunUntil(() => loaded != null);
			loaded.SpawnVisual();
			// Takes the first AlbetiaAudioInstance in the scene, which is correct because each
			// test spawns at most one audio object.
			return UnityEngine.Object.FindObjectOfType<AlbetiaAudioInstance>();
		}

		private byte[] WriteVideo(int id, int fileId, string title, int milliseconds)
		{
			// Also writes api/File/{fileId}.json pointing at media/file{fileId}.mp4, and returns
			// the movie bytes so tests can compare them with the saved copy.
			WriteVideoRecord(id, fileId, title);
			WriteText("api/File/" + fileId + ".json", "{\"ID\":" + fileId + ",\"Filename\":\"media/file" + fileId + ".mp4\"}");
			byte[] movie = Mp4(milliseconds);
			// This write relies on WriteText having already created the media folder.
			File.WriteAllBytes(Path.Combine(contentRoot, "media", "file" + fileId + ".mp4"), movie);
			return movie;
		}

		private void WriteVideoRecord(int id, int fileId, string title)
		{
			// Video records use the flat ID/Type/Title shape with a Video file id, unlike the
			// array shape of the audio records.
			WriteText("api/ARContent/" + id + ".json", "{\"ID\":" + id + ",\"Type\":\"ObjectVideo\",\"Title\":\"" + title
				+ "\",\"ChromaKeyHex\":\"ff0000\",\"Slope\":\"0.25\",\"Threshold\":\"0.75\",\"ObjectVideoAnimation\":{\"Delay\":0,\"PlayState\":\"loop\"},\"Video\":" + fileId + "}");
		}

		private void WriteAudio(int id, int fileId, string title, float seconds)
		{
			// Audio uses the legacy array shape, with its File record naming media/{title}.wav.
			WriteText("api/ARContent/" + id + ".json", "[{\"DatabaseID\":" + id + ",\"Version\":1,\"ObjectTitle\":\"" + title
				+ "\",\"ObjectType\":\"ObjectAudio\",\"ObjectNode\":\"Static\",\"File\":" + fileId + "}]");
			WriteText("api/File/" + fileId + ".json", "[{\"DatabaseID\":" + fileId + ",\"Version\":1,\"ObjectTitle\":\"" + title
				+ "\",\"ObjectType\":\"File\",\"ObjectNode\":\"Static\",\"Filename\":\"media/" + title + ".wav\"}]");
			File.WriteAllBytes(Path.Combine(contentRoot, "media", title + ".wav"), Wav(seconds));
		}

		private void WriteText(string relative, string text)
		{
			string path = Path.Combine(contentRoot, relative);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// Created here as well because WriteVideo and WriteAudio write their media files
			// straight into this folder afterwards.
			Directory.CreateDirectory(Path.Combine(contentRoot, "media"));
			File.WriteAllText(path, text);
		}

		/// <summary>An 'ftyp' box and a 'moov' box holding one version 0 'mvhd' (timescale 1000).</summary>
		private static byte[] Mp4(int milliseconds)
		{
			// The mvhd body: bytes 0 to 11 stay zero for version 0, flags and the creation and
			// modification times.
			byte[] mvhd = new byte[100];
			// A timescale of 1000 units per second makes the duration at offset 16 a count of
			// milliseconds, so 2000 means 2 s.
			BigEndian(mvhd, 12, 1000);
			BigEndian(mvhd, 16, milliseconds);
			// The rate is 16.16 fixed point, so this value means 1.0; offset 24 is the 8.8 volume,
			// set to 1.0.
			BigEndian(mvhd, 20, 0x00010000);
			mvhd[24] = 1;
			// Offsets 36, 52 and 68 form the identity matrix: a and d as 16.16 fixed point, and w
			// as 2.30 fixed point.
			BigEndian(mvhd, 36, 0x00010000);
			BigEndian(mvhd, 52, 0x00010000);
			BigEndian(mvhd, 68, 0x40000000);
			// Offset 96 is next_track_ID.
			BigEndian(mvhd, 96, 2);

			// Major brand isom, minor version 0x00000200, and compatible brands isom and mp41.
			byte[] ftyp = Encoding.ASCII.GetBytes("isom\0\0\u0002\0isommp41");
			MemoryStream file = new MemoryStream();
			WriteBox(file, "ftyp", ftyp);
			MemoryStream moov = new MemoryStream();
			WriteBox(moov, "mvhd", mvhd);
			WriteBox(file, "moov", moov.ToArray());
			return file.ToArray();
		}

		private static void WriteBox(MemoryStream stream, string type, byte[] content)
		{
			byte[] header = new byte[8];
			// The box size counts its own 8-byte header, so a 100-byte mvhd body gives a size of
			// 108.
			BigEndian(header, 0, 8 + content.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, header, 4);
			stream.Write(header, 0, 8);
			stream.Write(content, 0, content.Length);
		}

		/// <summary>
		/// Writes the most significant byte first, so 1000 becomes 00 00 03 E8.
		/// </summary>
		private static void BigEndian(byte[] buffer, int offset, int value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		/// <summary>16 bit mono PCM at 8 kHz, silent.</summary>
		private static byte[] Wav(float seconds)
		{
			const int rate = 8000;
			// Each sample is two bytes, so 2.0 s gives 16000 samples and 32000 bytes; samples that
			// do not fill a whole count are dropped by the int cast.
			int size = (int)(rate * seconds) * 2;
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(Encoding.ASCII.GetBytes("RIFF"));
			// The RIFF size counts everything after this field: 4 bytes of "WAVE", a 24-byte fmt
			// chunk and the 8-byte data header, plus the samples.
			writer.Write(36 + size);
			writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			// The fmt chunk is 16 bytes long: format 1 (PCM), 1 channel, the sample rate, a byte
			// rate of rate * 2, a block align of 2 and 16 bits per sample.
			writer.Write(16);
			writer.Write((short)1);
			writer.Write((short)1);
			writer.Write(rate);
			writer.Write(rate * 2);
			writer.Write((short)2);
			writer.Write((short)16);
			writer.Write(Encoding.ASCII.GetBytes("data"));
			writer.Write(size);
			// All-zero samples, which is why the clip is silent.
			writer.Write(new byte[size]);
			writer.Flush();
			return stream.ToArray();
		}
	}
}

/*
 * Exercises the download queue, the legacy object model and the caches end to end through a
 * CMSApplication built by autobuild. Each test writes JSON records and media into its own temp
 * folder served by CmsServer.Server, then calls Start, which resets the engine, writes
 * autobuild.json and waits for the Application record. Progress comes from Engine.RunFrames,
 * Engine.RunSeconds and RunUntil, and results are read through fetch callbacks and ApplicationData
 * callbacks. PutRecord wraps the given fields in the one-element array shape the records share,
 * while Put writes raw bytes under the served path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Albetia.Tests
{
	/// <summary>
	/// The legacy download queue, the legacy object model and the caches, driven through the scene's
	/// CMSApplication (autobuild on, as the launcher leaves it) against the CMS stand-in serving
	/// legacy-shaped records from a temp folder.
	/// </summary>
	public class LegacyTests : StandInTest
	{
		/// <summary>
		/// Copied into cacheSaveTimer by Start; the caching test looks just before it (0.9 s) and
		/// just after it (1.1 s).
		/// </summary>
		private const float SaveTimer = 1.0f;
		/// <summary>
		/// The ObjectType that record 307 uses, mapped to WidgetFactory before Start in the scene
		/// test.
		/// </summary>
		private const string WidgetType = "LegacyTestWidget";

		// A 3 x 2 RGB PNG and a 16-bit mono WAV of 8 samples.
		private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR4nGP4z8AAQQxwFgBB0gX7h/C5SAAAAABJRU5ErkJggg==");
		/// <summary>
		/// Served as media/tone.wav, which File record 316 points at for the ObjectAudio content
		/// 306.
		/// </summary>
		private static readonly byte[] Wav = Convert.FromBase64String("UklGRjQAAABXQVZFZm10IBAAAAABAAEAQB8AAIA+AAACABAAZGF0YRAAAAAAAOgDGPwAAPQBDP4AAAAA");

		/// <summary>
		/// A folder unique to each test instance, so tests never see each other's served files.
		/// </summary>
		private readonly string content;
		private readonly CmsServer.Server server;

		public LegacyTests()
		{
			// The "N" format gives 32 hex digits without hyphens, which keeps the path unique and
			// plain.
			content = Path.Combine(Path.GetTempPath(), "albetia-legacy-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(content);
			server = new CmsServer.Server(content);
			server.Start();
		}

		/// <summary>
		/// Runs the base disposal first, then stops the server before its folder is removed;
		/// deleting DataPath also removes autobuild.json and any saved caches.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			server.Dispose();
			Directory.Delete(content, true);
			Directory.Delete(DataPath, true);
		}

		/// <summary>
		/// Holds the queue, adds a text fetch and an API fetch, then adds a bytes fetch that jumps
		/// the queue, and checks the order of completion and that every tracker reaches 1.0.
		/// </summary>
		[Fact]
		public void QueueRunsHighestPriorityBatchFirstHoldsWhileBlockedAndTracksProgress()
		{
			Start(11);
			Put("files/a.txt", "alpha");
			Put("files/b.bin", new byte[] { 1, 2, 3, 4, 5 });
			PutRecord("Trigger", 12, "Beacon", "\"MinorID\":7,\"MajorID\":8,\"ARContents\":[1]");

			AlbetiaWWWTaskManager fetcher = CMSApplication.Instance.Fetcher;
			AlbetiaURL text = AlbetiaAPIHelper.GetAssetURL("files/a.txt");
			AlbetiaURL bytes = AlbetiaAPIHelper.GetAssetURL("files/b.bin");
			List<string> done = new List<string>();
			// Starts true, so it only turns false when the bytes callback runs and finds no
			// fetcher working on the text URL yet.
			bool textStartedBeforeBytesDone = true;

			fetcher.ForceBlockFetching = true;
			AlbetiaDownloadTracker textTracker = fetcher.FetchText(text, (u, d) => done.Add(d.Data), AlbetiaWWWTaskManager.TaskType.STATIC);
			AlbetiaDownloadTracker apiTracker = fetcher.FetchAPI(APIEndpointType.Trigger, 12, AlbetiaWWWTaskManager.TaskType.STATIC);
			// Thirty frames give the queue time to start something if the block were ignored.
			Engine.RunFrames(30);

			Assert.Empty(done);
			Assert.DoesNotContain(fetcher.Fetchers, f => f.Match(text));
			Assert.Equal(0.0f, textTracker.Progress);

			// Added while the others wait, it jumps ahead of them and runs in a batch of its own.
			AlbetiaDownloadTracker bytesTracker = fetcher.FetchBytes(bytes, (u, d) =>
			{
				done.Add("bytes:" + d.Bytes.Length);
				// Records whether the text download had begun by the moment the bytes finished,
				// which proves the bytes ran in a batch of their own.
				textStartedBeforeBytesDone = fetcher.Fetchers.Exists(f => f.Match(text));
			}, AlbetiaWWWTaskManager.TaskType.STATIC);
			bytesTracker.JumpQueue();
			fetcher.ForceBlockFetching = false;
			// The API fetch has no callback, so the wait also covers the Trigger 12 record being
			// parsed into ApplicationData.
			RunUntil(() => done.Count == 2 && CMSApplication.Instance.ApplicationData.GetStreamObject(APIEndpointType.Trigger, 12) != null);

			Assert.Equal(new[] { "bytes:5", "alpha" }, done);
			Assert.False(textStartedBeforeBytesDone);
			// The value 8 comes from the MajorID field written by PutRecord above.
			Assert.Equal(8, ((Beacon)CMSApplication.Instance.ApplicationData.GetStreamObject(APIEndpointType.Trigger, 12)).MajorID);
			Assert.Equal(new[] { 1.0f, 1.0f, 1.0f }, new[] { textTracker.Progress, bytesTracker.Progress, apiTracker.Progress });
		}

		/// <summary>
		/// A DYNAMIC fetch stores "first"; once the file is changed, a STATIC_PREFETCH still
		/// returns the stored copy while a second DYNAMIC fetch returns the new "second".
		/// </summary>
		[Fact]
		public void PrefetchIsAnsweredFromTheCacheWhileDynamicDownloadsAgain()
		{
			Start(21);
			Put("files/p.txt", "first");
			AlbetiaURL url = AlbetiaAPIHelper.GetAssetURL("files/p.txt");

			Assert.Equal("first", Fetch(url, AlbetiaWWWTaskManager.TaskType.DYNAMIC));
			Put("files/p.txt", "second");
			Assert.Equal("first", Fetch(url, AlbetiaWWWTaskManager.TaskType.STATIC_PREFETCH));
			Assert.Equal("second", Fetch(url, AlbetiaWWWTaskManager.TaskType.DYNAMIC));
		}

		[Fact]
		public void SceneFetchesItsContentWhoseKindsSpawnTheirVisuals()
		{
			// Registered before Start so that record 307, whose ObjectType is WidgetType, is built
			// as a Widget.
			AlbetiaApplicationData.AddNewFactory(WidgetType, new WidgetFactory());
			Start(31);

			// Eight saved entries for ARContent 301 to 308, each with DatabaseID id + 100. The
			// first three TransformData strings are the position, and the expected local position
			// (-1, 2, 3) shows x is mirrored on spawn.
			string sceneObjects = string.Join(",", Enumerable.Range(301, 8).Select(id => "{\"Saved\":1,\"DatabaseID\":" + (id + 100) + ",\"ARContent\":" + id
				+ ",\"Display\":\"visible\",\"Action\":{},\"TransformNode\":{\"TransformData\":[\"1\",\"2\",\"3\",\"0\",\"0\",\"0\",\"1\",\"2\",\"2\",\"2\"]}}"));
			// A ninth entry with Saved 0 points at 309; since the expected loaded IDs stop at 308,
			// it must not raise an ARContent callback.
			PutRecord("Scene", 300, "Scene", "\"Application\":31,\"Triggers\":[390],\"SceneObjects\":[" + sceneObjects + ",{\"Saved\":0,\"ARContent\":309}]");
			PutRecord("ARContent", 301, "Object2D", "\"File\":311,\"Event\":{\"URL\":\"http://127.0.0.1/more\"}");
			PutRecord("ARContent", 302, "ObjectButton", "\"File\":312,\"Event\":{\"URL\":\"http://127.0.0.1/buy\"}");
			PutRecord("ARContent", 303, "Object3D", "\"Data\":{\"Filename\":\"media/model.g3dj\",\"Name\":\"model.g3dj\"},\"Object3DAnimation\":{\"HasAnimation\":false}");
			PutRecord("ARContent", 304, "ObjectVideo", "\"ChromaKeyHex\":\"00FF00\",\"Slope\":\"0.5\",\"Threshold\":\"0.5\",\"File\":314");
			PutRecord("ARContent", 305, "YouTubeVideo", "\"YouTubeURL\":\"https://www.youtube.com/watch?v=abc\",\"File\":315");
			PutRecord("ARContent", 306, "ObjectAudio", "\"File\":316");
			PutRecord("ARContent", 307, WidgetType, "\"Label\":\"hello\"");
			// An Object3D with no Filename; its spawned object is expected to be named "NVA:308".
			PutRecord("ARContent", 308, "Object3D", "\"Data\":{\"Name\":\"no file\"}");
			PutRecord("ARContent", 309, "Object2D", "");
			PutRecord("File", 311, "File", "\"Filename\":\"media/picture.png\"");
			PutRecord("File", 312, "File", "\"Filename\":\"media/button.png\"");
			PutRecord("File", 314, "File", "\"Filename\":\"media/clip.mp4\"");
			PutRecord("File", 315, "File", "\"Filename\":\"media/thumb.png\"");
			PutRecord("File", 316, "File", "\"Filename\":\"media/tone.wav\"");
			Put("media/picture.png", Png);
			Put("media/button.png", Png);
			Put("media/thumb.png", Png);
			Put("media/clip.mp4", new byte[] { 0, 0, 0, 24, 102, 116, 121, 112 });
			Put("media/tone.wav", Wav);
			// A minimal model with empty meshes, enough for a root named Root_model.g3dj to be
			// spawned.
			Put("media/model.g3dj", "{\"version\":[0,1],\"id\":\"m\",\"meshes\":[],\"materials\":[],\"nodes\":[],\"animations\":[]}");

			AlbetiaApplicationData data = CMSApplication.Instance.ApplicationData;
			Scene scene = null;
			List<int> loaded = new List<int>();
			// Combined with &= in the callback, so one object reported before it is complete turns
			// it false.
			bool completeWhenCalled = true;
			data.AddCallback(APIEndpointType.Scene, 300, o => scene = (Scene)o);
			data.AddCallback(APIEndpointType.ARContent, o =>
			{
				loaded.Add(o.DatabaseID);
				completeWhenCalled &= o.IsComplete;
			});

			// on a device whose locale writes decimals with a comma, as the records are read
			CultureInfo culture = CultureInfo.CurrentCulture;
			// de-DE writes decimals with a comma, so the later checks on Slope 0.5 and on the
			// position test the values parsed under this culture.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				CMSApplication.Instance.Fetcher.FetchAPI(APIEndpointType.Scene, 300, AlbetiaWWWTaskManager.TaskType.STATIC);
				RunUntil(() => scene != null);
				scene.FetchResources();
				// Waits for all eight contents and for the scene to report ready, because
				// FetchResources loads them asynchronously.
				RunUntil(() => loaded.Count >= 8 && scene.IsReady());
			}
			finally
			{
				// Restored in finally so a timed-out wait never leaves the German culture for
				// later tests.
				CultureInfo.CurrentCulture = culture;
			}
			Engine.RunFrames(10);

			Assert.Equal(Enumerable.Range(301, 8), loaded.OrderBy(id => id));
			Assert.True(completeWhenCalled);

			// Indices follow SceneObjects order, so spawned[0] through spawned[7] belong to
			// contents 301 through 308.
			GameObject[] spawned = scene.SceneObjects.Select(o => o.SpawnAttachedContent()).ToArray();

			Assert.Equal(new Vector3(-1, 2, 3), spawned[0].transform.localPosition);
			// A width of 3 matches the served PNG.
			Assert.Equal(3, spawned[0].GetComponent<Renderer>().sharedMaterial.mainTexture.width);
			Assert.NotNull(spawned[0].GetComponent<AlbetiaClickableObject>());
			Assert.Equal(3, spawned[1].GetComponent<Renderer>().sharedMaterial.mainTexture.width);
			Assert.NotNull(spawned[1].GetComponent<AlbetiaClickableObject>());
			Assert.Equal("Root_model.g3dj", spawned[2].name);
			Assert.NotNull(spawned[3].GetComponent<AlbetiaVideoController>());
			// The video plane uses the material owned by the one AlbetiaVideoInstance, and carries
			// the record's Slope.
			Assert.Same(UnityEngine.Object.FindObjectOfType<AlbetiaVideoInstance>().MovieMaterial, spawned[3].GetComponent<Renderer>().sharedMaterial);
			Assert.Equal(0.5f, spawned[3].GetComponent<Renderer>().sharedMaterial.GetFloat(AlbetiaVideoInstance.SLOPE_KEY));
			Assert.Equal(3, spawned[4].GetComponent<Renderer>().sharedMaterial.mainTexture.width);
			Assert.NotNull(spawned[4].GetComponent<AlbetiaClickableObject>());
			Assert.NotNull(spawned[5].GetComponent<AlbetiaAudioController>());
			Assert.True(UnityEngine.Object.FindObjectOfType<AlbetiaAudioInstance>().GetComponent<AudioSource>().isPlaying);
			Assert.Equal("Widget:hello", spawned[6].name);
			Assert.Equal("NVA:308", spawned[7].name);
		}

		/// <summary>
		/// An image marker registers its target_id with the AlbetiaImageTargetManager, and a
		/// cylinder marker's header is placed under the existing CylinderTarget object with its
		/// Parent inactive.
		/// </summary>
		[Fact]
		public void MarkerTriggersSpawnHeadersWithTheirParent()
		{
			Start(41);
			// Created before the triggers are spawned so the image marker has a manager to
			// register its target with.
			AlbetiaImageTargetManager targets = new GameObject("ImageTargets").AddComponent<AlbetiaImageTargetManager>();
			GameObject cylinder = new GameObject("CylinderTarget");
			// The tracker name "default" is set on the cylinder object the header is expected to
			// attach to.
			cylinder.AddComponent<CylinderMarkerTracker>().trackerName = "default";
			cylinder.AddComponent<AlbetiaVuforiaObjectHandler>();
			PutRecord("Trigger", 401, "ImageMarker", "\"VuforiaImage\":{\"ImageWidth\":200,\"ImageHeight\":100,\"TargetWidth\":\"1\","
				+ "\"VuforiaData\":{\"target_record\":{\"name\":\"poster\",\"target_id\":\"tgt-401\"}}}");
			PutRecord("Trigger", 402, "CylinderMarker", "");

			AlbetiaApplicationData data = CMSApplication.Instance.ApplicationData;
			CMSApplication.Instance.Fetcher.FetchAPI(APIEndpointType.Trigger, 401, AlbetiaWWWTaskManager.TaskType.STATIC);
			CMSApplication.Instance.Fetcher.FetchAPI(APIEndpointType.Trigger, 402, AlbetiaWWWTaskManager.TaskType.STATIC);
			RunUntil(() => data.GetStreamObject(APIEndpointType.Trigger, 401) != null && data.GetStreamObject(APIEndpointType.Trigger, 402) != null);

			TriggerHeader image = data.GetStreamObject(APIEndpointType.Trigger, 401).SpawnVisual().GetComponent<TriggerHeader>();
			TriggerHeader cylinderHeader = data.GetStreamObject(APIEndpointType.Trigger, 402).SpawnVisual().GetComponent<TriggerHeader>();

			Assert.NotNull(image.Parent);
			Assert.True(targets.Exists("tgt-401"));
			Assert.NotNull(cylinderHeader.Parent);
			Assert.Same(cylinder.transform, cylinderHeader.transform.parent);
			Assert.False(cylinderHeader.Parent.activeSelf);
		}

		/// <summary>
		/// With caching on, neither PDAT file exists 0.1 s before the save timer and both exist 0.1
		/// s after it. The next start, with the server stopped, is answered from the cache.
		/// </summary>
		[Fact]
		public void CachingSavesAfterTheTimerAndTheNextStartRunsFromTheCaches()
		{
			Start(51, 1, "home-1", true);
			// Cache files are named as project ID, an underscore, the cached type's full name and
			// .PDAT.
			string[] files = { "51_Albetia.AlbetiaFetcherCache.PDAT", "51_Albetia.AlbetiaApplicationData.PDAT" };

			Engine.RunSeconds(SaveTimer - 0.1f);
			Assert.DoesNotContain(files, f => File.Exists(Path.Combine(DataPath, f)));
			Engine.RunSeconds(0.2f);
			Assert.All(files, f => Assert.True(File.Exists(Path.Combine(DataPath, f)), f));

			// a save that fails to serialize keeps the previous file; a file of another type is not loaded
			AlbetiaSerializer.Save(this, "51_Albetia.AlbetiaFetcherCache");
			AlbetiaSerializer.Save(new List<int> { 1 }, "51_other");
			Assert.Null(AlbetiaSerializer.Load("51_other"));

			server.Stop();
			// Start still writes a record with "unreachable", but the server is stopped, so
			// "home-1" can only come from the cached Application.
			Assert.Equal("home-1", Start(51, 1, "unreachable", true).HomePage);
		}

		[Fact]
		public void NextStartKeepsTheCachedApplicationForAnEqualVersionAndTakesANewerOne()
		{
			Start(61, 1, "cached", true);
			// Waits past the save timer so the version 1 Application is on disk before the next
			// two starts.
			Engine.RunSeconds(SaveTimer + 0.1f);

			Assert.Equal("cached", Start(61, 1, "same version", true).HomePage);
			// Version 2 beats the cached version 1, so the served record replaces the cached one.
			Assert.Equal("new version", Start(61, 2, "new version", true).HomePage);
		}

		/// <summary>
		/// A fresh engine holding the scene's CMSApplication, whose start fetches the application
		/// record served for the project; returns the application once it is built.
		/// </summary>
		private AlbetiaApplication Start(int projectID, int version = 1, string homePage = "home", bool caching = false)
		{
			// Reset comes first so the previous CMSApplication and its Instance are gone before
			// the new one is created.
			Engine.Reset();
			PutRecord("Application", projectID, "Application", "\"HomePage\":\"" + homePage + "\"", version);
			// Every value is written as a JSON string; the trailing slash is trimmed from BaseUrl,
			// and IsThreaded is false so work runs on the frames the tests drive.
			File.WriteAllText(Path.Combine(DataPath, "autobuild.json"), "{\"ProjectID\":\"" + projectID + "\",\"BaseApiUrl\":\""
				+ server.BaseUrl.TrimEnd('/') + "\",\"IsThreaded\":\"false\"}");

			CMSApplication app = new GameObject("CMSApplication").AddComponent<CMSApplication>();
			// Set right after AddComponent so the settings are in place before the component
			// starts.
			app.autobuild = true;
			app.performCaching = caching;
			app.cacheSaveTimer = SaveTimer;

			AlbetiaApplication loaded = null;
			// Registered before the wait, so the Application record fetched during start is caught
			// by this callback.
			CMSApplication.Instance.ApplicationData.AddCallback(APIEndpointType.Application, o => loaded = (AlbetiaApplication)o);
			RunUntil(() => loaded != null);
			return loaded;
		}

		/// <summary>
		/// Waits for the callback to set the text, so the result is only returned once the download
		/// has finished.
		/// </summary>
		private string Fetch(AlbetiaURL url, AlbetiaWWWTaskManager.TaskType type)
		{
			string text = null;
			CMSApplication.Instance.Fetcher.FetchText(url, (u, d) => text = d.Data, type);
			RunUntil(() => text != null);
			return text;
		}

		/// <summary>
		/// PutRecord("File", 311, "File", "\"Filename\":\"media/picture.png\"") writes
		/// api/File/311.json holding
		/// [{"DatabaseID":311,"Version":1,"ObjectTitle":"Title311","ObjectType":"File","ObjectNode":"Static","Filename":"media/picture.png"}].
		/// Empty fields add no comma.
		/// </summary>
		private void PutRecord(string endpoint, int id, string objectType, string fields, int version = 1)
		{
			Put("api/" + endpoint + "/" + id + ".json", "[{\"DatabaseID\":" + id + ",\"Version\":" + version + ",\"ObjectTitle\":\"Title" + id
				+ "\",\"ObjectType\":\"" + objectType + "\",\"ObjectNode\":\"Static\"" + (fields.Length > 0 ? "," + fields : string.Empty) + "}]");
		}

		private void Put(string path, string text)
		{
			Put(path, System.Text.Encoding.UTF8.GetBytes(text));
		}

		private void Put(string path, byte[] bytes)
		{
			string full = Path.Combine(content, path);
			// Creates nested folders such as api/Trigger or media on first use.
			Directory.CreateDirectory(Path.GetDirectoryName(full));
			File.WriteAllBytes(full, bytes);
		}

		/// <summary>
		/// Builds the Widget used for WidgetType records.
		/// </summary>
		private sealed class WidgetFactory : StreamFactory
		{
			public override StreamObject NewObject()
			{
				return new Widget();
			}
		}

		/// <summary>
		/// An ARContent object that shows its parsed Label in the name of the GameObject it spawns.
		/// </summary>
		private sealed class Widget : StreamObject
		{
			private string label;

			public Widget() : base(APIEndpointType.ARContent)
			{
			}

			protected override void ParseData(AlbetiaJSONValue json)
			{
				label = json.GetNode("Label").GetString();
				// Complete is what makes IsComplete true, which the scene test checks in every
				// ARContent callback.
				Complete();
			}

			public override GameObject SpawnVisual()
			{
				return new GameObject("Widget:" + label);
			}
		}
	}
}

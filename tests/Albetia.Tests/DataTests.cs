using System;
using System.Collections.Generic;
using System.IO;
using BestHTTP;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Albetia.Tests
{
	/// <summary>
	/// JSON and BSON reading, the worker threads, the HTTP manager against the CMS stand-in, the
	/// connectivity check and the content cache.
	/// </summary>
	public class DataTests : StandInTest
	{
		// A 3x2 opaque red PNG.
		private const string PNG_3X2 = "iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAYAAACddGYaAAAAEUlEQVR4nGP4z8DwH4YZkDkAm34L9XKwuTwAAAAASUVORK5CYII=";

		private readonly string contentRoot;
		private readonly CmsServer.Server server;
		/// <summary>
		/// Recorded as the test object is built; callback threads are compared with it.
		/// </summary>
		private readonly int mainThread = System.Threading.Thread.CurrentThread.ManagedThreadId;

		public DataTests()
		{
			contentRoot = Path.Combine(DataPath, "content");
			Directory.CreateDirectory(contentRoot);
			// The server starts over the empty folder; tests add files to it afterwards.
			server = new CmsServer.Server(contentRoot);
			server.Start();
		}

		public override void Dispose()
		{
			server.Stop();
			base.Dispose();
		}

		[Fact]
		public void JsonTextReadsChainedLookupsAndFallsBackToDefaults()
		{
			// Pos holds a string where readers expect a vector, which gives the wrong-shape cases
			// below.
			AlbetiaJSON json = new AlbetiaJSON("{\"Title\":\"T\",\"Event\":{\"URL\":\"u\"},\"Ids\":[4,5,6],\"Pos\":\"not a vector\"}");

			Assert.Equal("T", json["Title"].GetString());
			Assert.Equal("u", json["Event"]["URL"].GetString());
			Assert.Equal(5, json["Ids"][1].GetInt());
			Assert.Equal(new List<int> { 4, 5, 6 }, json["Ids"].GetIntArray());

			// Missing keys and indexes chain on without a throw and give the defaults.
			Assert.True(json["Event"]["Nothing"][3]["Deeper"].IsNullNode());
			// Ids has three elements, so index 9 is missing and the given default 7 comes back.
			Assert.Equal(7, json["Ids"][9].GetInt(7));
			// With no default given, a missing string reads as "NULL".
			Assert.Equal("NULL", json["Missing"]["Key"].GetString());

			// A present value of the wrong shape gives the default too (G3DJ nodes read "scale" this way).
			Assert.Equal(Vector2.zero, json["Pos"].GetVector2());
			Assert.Equal(new Vector2(1, 2), json["Pos"].GetVector2(new Vector2(1, 2)));
			Assert.Equal(Vector3.one, json["Pos"].GetVector3(Vector3.one));
			// A string read as a quaternion gives the identity.
			Assert.Equal(Quaternion.identity, json["Title"].GetQuaternion());
			Assert.Equal(Color.red, json["Ids"][0].GetColorRGB(Color.red));

			// Malformed and empty text (a failed request's DataAsText) read as a null document.
			foreach (string bad in new[] { "{\"Title\":", string.Empty })
			{
				AlbetiaJSON broken = new AlbetiaJSON(bad);
				Assert.True(broken.Current.IsNullNode());
				// Every lookup on a broken document reaches a null node, so the default 3 comes
				// back.
				Assert.Equal(3, broken["Ids"][0].GetInt(3));
			}
		}

		[Fact]
		public void JsonTextParsedOnWorkerThreadFinishesOnMainThread()
		{
			List<AlbetiaJSON> done = new List<AlbetiaJSON>();
			int finishedThread = -1;

			// With a callback the text is parsed on a worker; the callback records the thread it
			// runs on.
			AlbetiaJSON good = new AlbetiaJSON("{\"ID\":12,\"Type\":\"Object2D\"}", (AlbetiaJSON result) =>
			{
				finishedThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
				done.Add(result);
			});
			AlbetiaJSON bad = new AlbetiaJSON("not json", (AlbetiaJSON result) => done.Add(result));

			// Frames are pumped until both callbacks have run, the failed parse included.
			RunUntil(() => done.Count == 2);

			Assert.Equal(mainThread, finishedThread);
			Assert.Contains(good, done);
			Assert.Equal(12, good["ID"].GetInt());
			Assert.Equal("Object2D", good["Type"].GetString());
			// The failed parse still calls back, with a null document.
			Assert.True(bad.Current.IsNullNode());
			Assert.Equal(-1, bad["ID"].GetInt(-1));
		}

		[Fact]
		public void BsonReadsKeysAndIndexesAndFallsBackToDefaults()
		{
			// ToBson turns the JSON text into BSON bytes in the same key order.
			AlbetiaJSON json = new AlbetiaJSON(ToBson("{\"Name\":\"model\",\"Ids\":[4,5,6],\"Node\":{\"translation\":[1.5,2,3]}}"));

			Assert.Equal("model", json["Name"].GetString());
			// BSON nodes can also be indexed by position: 0 is Name, and [1][2] is the third
			// element of Ids, 6.
			Assert.Equal("model", json[0].GetString());
			Assert.Equal(5, json["Ids"][1].GetInt());
			Assert.Equal(6, json[1][2].GetInt());
			Assert.Equal(new Vector3(1.5f, 2, 3), json["Node"]["translation"].GetVector3());

			Assert.True(json["Ids"][3].IsNullNode());
			Assert.Equal(9, json["Node"]["Missing"][0].GetInt(9));
			Assert.Equal(Vector3.one, json["Name"].GetVector3(Vector3.one));

			// Bytes that do not parse as BSON give a null document, and lookups on it give their
			// defaults.
			AlbetiaJSON broken = new AlbetiaJSON(new byte[] { 1, 2, 3, 4, 5, 6 });
			Assert.True(broken.Current.IsNullNode());
			Assert.Equal("d", broken[0]["Name"].GetString("d"));
		}

		[Fact]
		public void ThreadPoolJobWhoseWorkThrowsStillFinishesOnMainThread()
		{
			List<int> workThreads = new List<int>();
			List<int> finishedThreads = new List<int>();

			// More failing jobs than the pool has workers: a worker must survive a throw.
			for (int i = 0; i < 5; i++)
			{
				ThreadPool.Instance.EnqueueJob(() =>
				{
					lock (workThreads)
					{
						workThreads.Add(System.Threading.Thread.CurrentThread.ManagedThreadId);
					}

					// Each job records its thread and then throws; its finish callback must still
					// run on the main thread.
					throw new InvalidOperationException("work failed");
				},
				() => finishedThreads.Add(System.Threading.Thread.CurrentThread.ManagedThreadId));
			}

			// Five finish callbacks in all show that no failed job was lost.
			RunUntil(() => finishedThreads.Count == 5);

			Assert.DoesNotContain(mainThread, workThreads);
			Assert.All(finishedThreads, (int id) => Assert.Equal(mainThread, id));
		}

		[Fact]
		public void RequestSucceedsWithTextAndRisingProgress()
		{
			// The 200000-character body is large enough to be reported in several progress steps.
			Put("big.json", "{\"Data\":\"" + new string('x', 200000) + "\"}");

			Outcome outcome = Fetch(server.BaseUrl + "big.json", false);

			Assert.Equal(AlbetiaHTTPManager.RequestState.SUCCESS, Assert.Single(outcome.States));
			Assert.Equal(200000, new AlbetiaJSON(outcome.Response.DataAsText)["Data"].GetString().Length);
			// Progress was reported more than once before the result, ended at 100 and never went
			// down.
			Assert.True(outcome.ProgressBeforeDone.Count > 1, "progress was reported " + outcome.ProgressBeforeDone.Count + " times");
			Assert.Equal(100.0f, outcome.ProgressBeforeDone[outcome.ProgressBeforeDone.Count - 1]);

			for (int i = 1; i < outcome.ProgressBeforeDone.Count; i++)
			{
				Assert.True(outcome.ProgressBeforeDone[i] >= outcome.ProgressBeforeDone[i - 1]);
			}
		}

		[Fact]
		public void FailedRequestsCallBackOnceWithReadableTextAndAreNotCached()
		{
			string missing = server.BaseUrl + "api/ARContent/404001";

			// ClosedPortUrl names a port no server listens on, so that request fails to connect.
			foreach (string url in new[] { missing, ClosedPortUrl() + "api/ARContent/1" })
			{
				Outcome outcome = Fetch(url, true);
				// Five more frames, so a late second callback would show in States.
				Engine.RunFrames(5);

				Assert.Equal(AlbetiaHTTPManager.RequestState.FAILED, Assert.Single(outcome.States));
				Assert.NotNull(outcome.Response.DataAsText);
				// The failed answer still gives text that reads as JSON, with the default ID of 0.
				Assert.Equal(0, new AlbetiaJSON(outcome.Response.DataAsText)["ID"].GetInt());
			}

			// The 404 answer was not kept: once the content exists it is fetched.
			Put("api/ARContent/404001.json", "{\"ID\":404001}");
			Outcome again = Fetch(missing, true);

			Assert.Equal(AlbetiaHTTPManager.RequestState.SUCCESS, Assert.Single(again.States));
			Assert.Equal(404001, new AlbetiaJSON(again.Response.DataAsText)["ID"].GetInt());
		}

		[Fact]
		public void CachedRequestIsAnsweredFromCacheTheSecondTime()
		{
			Put("api/File/31.json", "{\"Filename\":\"first.png\"}");
			string url = server.BaseUrl + "api/File/31";

			Outcome first = Fetch(url, true);
			// The file changes between the two requests; the second still returns the first text.
			Put("api/File/31.json", "{\"Filename\":\"changed.png\"}");
			Outcome second = Fetch(url, true);

			Assert.Equal(AlbetiaHTTPManager.RequestState.SUCCESS, Assert.Single(first.States));
			Assert.Equal(AlbetiaHTTPManager.RequestState.SUCCESS_CACHED, Assert.Single(second.States));
			Assert.Equal("first.png", new AlbetiaJSON(second.Response.DataAsText)["Filename"].GetString());
		}

		[Fact]
		public void ConnectionCheckHidesNotificationOnSuccessAndShowsErrorOnFailure()
		{
			AlbetiaHTTPManager manager = new GameObject("HTTPManager").AddComponent<AlbetiaHTTPManager>();
			manager.pingURL = server.BaseUrl;

			List<string> sent = new List<string>();
			// Records each notification as its type and category.
			AlbetiaMessageNotification.OnNotificationRecieved record = (type, category, message) => sent.Add(type + " " + category);
			AlbetiaMessageNotification.Instance.AddCallback(AlbetiaMessageNotification.NotificationType.HIDE, record);
			AlbetiaMessageNotification.Instance.AddCallback(AlbetiaMessageNotification.NotificationType.ERROR, record);

			int completed = 0;
			AlbetiaUtil.Instance.CheckInternetConnection(() => completed++, true);
			RunUntil(() => completed == 1);

			// A working connection sends only a HIDE for CONNECTION and calls the completion once.
			Assert.Equal("HIDE CONNECTION", Assert.Single(sent));

			sent.Clear();
			manager.pingURL = ClosedPortUrl();
			AlbetiaUtil.Instance.CheckInternetConnection(() => completed++, true);
			// Frames are pumped until the ERROR arrives, then five more catch any late completion;
			// the count stays 1, so a failed check does not complete.
			RunUntil(() => sent.Count == 1);
			Engine.RunFrames(5);

			Assert.Equal("ERROR CONNECTION", Assert.Single(sent));
			Assert.Equal(1, completed);
		}

		[Fact]
		public void ContentCacheBuildsTheVisualObjectItsTypeNames()
		{
			UseStandInAsCms();
			// A button content whose Image is file 3102, and that file's record points at the 3x2
			// PNG written next.
			Put("api/ARContent/3101.json", "{\"ID\":3101,\"Type\":\"ObjectButton\",\"Title\":\"Buy\",\"Image\":3102,\"Event\":{\"URL\":\"http://127.0.0.1/shop\"}}");
			Put("api/File/3102.json", "{\"Filename\":\"media/button.png\"}");
			PutBytes("media/button.png", Convert.FromBase64String(PNG_3X2));

			List<VisualObject> built = new List<VisualObject>();
			List<float> progress = new List<float>();
			// Request takes the content id, a callback for the built object and a progress
			// callback.
			AlbetiaContentCache.Instance.Request(3101, (VisualObject vo) => built.Add(vo), (float p) => progress.Add(p));
			RunUntil(() => built.Count == 1);

			Assert.IsType<ButtonVO>(built[0]);
			Assert.Equal(100.0f, progress[progress.Count - 1]);

			// Spawning names the object after the content's Title, textures it with the 3x2 image
			// and makes it clickable.
			GameObject spawned = built[0].Spawn();
			Assert.Equal("Buy", spawned.name);
			Assert.True(spawned.activeSelf);
			Texture texture = spawned.GetComponent<Renderer>().material.mainTexture;
			Assert.Equal(3, texture.width);
			Assert.Equal(2, texture.height);
			Assert.NotNull(spawned.GetComponent<AlbetiaClickableObject>());

			// A second request is answered from memory before Request returns.
			VisualObject again = null;
			// The cached object comes back synchronously, the same instance as before.
			AlbetiaContentCache.Instance.Request(3101, (VisualObject vo) => again = vo);
			Assert.Same(built[0], again);
		}

		[Fact]
		public void ContentCacheFinishesWithNullForUnknownIdOrType()
		{
			UseStandInAsCms();
			// 3201 has no record at all and 3202 has a type no visual object matches; both must
			// end with a null object and progress at 100.
			Put("api/ARContent/3202.json", "{\"ID\":3202,\"Type\":\"Hologram\"}");

			foreach (int id in new[] { 3201, 3202 })
			{
				List<VisualObject> finished = new List<VisualObject>();
				List<float> progress = new List<float>();
				AlbetiaContentCache.Instance.Request(id, (VisualObject vo) => finished.Add(vo), (float p) => progress.Add(p));
				RunUntil(() => finished.Count == 1);
				Engine.RunFrames(5);

				Assert.Null(Assert.Single(finished));
				Assert.Equal(100.0f, progress[progress.Count - 1]);
			}
		}

		/// <summary>
		/// Collects a request's callbacks: every state, the progress seen before the first state,
		/// and the last response and callback thread.
		/// </summary>
		private class Outcome
		{
			public readonly List<AlbetiaHTTPManager.RequestState> States = new List<AlbetiaHTTPManager.RequestState>();
			public readonly List<float> ProgressBeforeDone = new List<float>();
			public HTTPResponse Response;
			public int Thread;
		}

		private Outcome Fetch(string url, bool isCached)
		{
			Outcome outcome = new Outcome();

			AlbetiaHTTPManager.Instance.Request(new AlbetiaURL(url), (HTTPResponse res, AlbetiaHTTPManager.RequestState state) =>
			{
				outcome.Thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
				outcome.Response = res;
				outcome.States.Add(state);
			},
			(float p) =>
			{
				// Progress arriving after the result is ignored, so ProgressBeforeDone ends with
				// the last value seen before completion.
				if (outcome.States.Count == 0)
				{
					outcome.ProgressBeforeDone.Add(p);
				}
			},
			isCached);

			// Frames are pumped until the first state arrives; that callback must have run on the
			// main thread.
			RunUntil(() => outcome.States.Count > 0);
			Assert.Equal(mainThread, outcome.Thread);
			return outcome;
		}

		/// <summary>
		/// The scene's CMSApplication, pointed at the stand-in. The fields are set after Instance
		/// is first read, as that read may load them from Resources/ProjectData.
		/// </summary>
		private void UseStandInAsCms()
		{
			CMSApplication app = new GameObject("CMSApplication").AddComponent<CMSApplication>();
			// Confirms Instance is this new component, so the fields set next are the ones the app
			// reads.
			Assert.Same(app, CMSApplication.Instance);
			app.baseApiURL = server.BaseUrl.TrimEnd('/');
			app.projectID = 1;
		}

		private void Put(string relativePath, string text)
		{
			PutBytes(relativePath, System.Text.Encoding.UTF8.GetBytes(text));
		}

		private void PutBytes(string relativePath, byte[] data)
		{
			string path = Path.Combine(contentRoot, relativePath);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, data);
		}

		private static string ClosedPortUrl()
		{
			// FreePort gives a port free when asked, so nothing answers at this URL.
			return "http://127.0.0.1:" + FreePort() + "/";
		}

		private static byte[] ToBson(string json)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				// The writer is disposed before ToArray, so the whole document is in the stream
				// when it is read.
				using (BsonDataWriter writer = new BsonDataWriter(stream))
				{
					JObject.Parse(json).WriteTo(writer);
				}

				return stream.ToArray();
			}
		}
	}
}

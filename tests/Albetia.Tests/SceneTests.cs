/*
 * Tests scene assembly end to end: files written under a per-test content folder are served by a
 * local CMS server, the AR scene is built against it, and frames, camera events and page
 * navigations drive the app. Each test checks two things: the JSMessage calls the app evaluated on
 * the page, read by Sent, and the GameObjects it spawned under each trigger header. The order of
 * setup matters. PutProject serves the data before StartScene builds the scene, and StartScene
 * sets page before anything calls Sent. Every test ends by checking that no exception was logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Vuforia.StandIn;
using Xunit;

namespace Albetia.Tests
{
	/// <summary>
	/// Scene assembly against the CMS stand-in: scenes attached to an image target (TriggerTarget)
	/// and to a cloud trigger (Trigger + VuforiaImage), their content loaded when the trigger is
	/// found, reloaded on a version change, and driven by the page's commands.
	/// </summary>
	public class SceneTests : StandInTest
	{
		// A 3x2 opaque red PNG.
		private const string PNG_3X2 = "iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAYAAACddGYaAAAAEUlEQVR4nGP4z8DwH4YZkDkAm34L9XKwuTwAAAAASUVORK5CYII=";
		/// <summary>
		/// The project ID appears in both the application path and the active-triggers path, so the
		/// two served files stay consistent.
		/// </summary>
		private const int Project = 61;
		/// <summary>
		/// This is the TriggerTarget of trigger 611. The cloud trigger 612 has a null TriggerTarget
		/// and gets CloudTarget only through VuforiaImage 613's target_record.
		/// </summary>
		private const string ImageTarget = "img601";
		private const string CloudTarget = "cloud613";

		/// <summary>
		/// DataPath is already set here because the base constructor runs first, so each test's
		/// served files sit in its own temporary folder.
		/// </summary>
		private readonly string contentRoot;
		private readonly CmsServer.Server server;
		/// <summary>
		/// This list is filled by onLog and checked to be empty at the end of every test.
		/// </summary>
		private readonly List<string> exceptions = new List<string>();
		/// <summary>
		/// The delegate is kept in a field so Dispose can remove the same instance from the static
		/// event.
		/// </summary>
		private readonly Application.LogCallback onLog;

		/// <summary>
		/// This stays null until StartScene runs, and Sent dereferences it.
		/// </summary>
		private UniWebView page;
		private ProgressIndicator3D progress;

		public SceneTests()
		{
			contentRoot = Path.Combine(DataPath, "content");
			server = new CmsServer.Server(contentRoot);
			server.Start();
			// Only logs of type Exception are recorded; errors and warnings are ignored.
			onLog = (condition, stackTrace, type) =>
			{
				if (type == LogType.Exception)
				{
					exceptions.Add(condition);
				}
			};
			Application.logMessageReceived += onLog;
		}

		public override void Dispose()
		{
			// The handler is removed before the server stops, so a later test's logs never land in
			// this disposed test's list.
			Application.logMessageReceived -= onLog;
			server.Stop();
			base.Dispose();
		}

		[Fact]
		public void ScenesAppearOnTheirImageAndCloudTriggersAndTheCloudSceneLoadsWhenFound()
		{
			PutProject();
			StartScene();

			OpenCloudReader();

			// Scenes are added in the order of the active-triggers file, 601 then 602. Both start
			// enabled because no command has disabled anything yet.
			Assert.Equal(new[] { 601, 602 }, Sent("SceneAdded").ConvertAll(m => (int)m["sceneID"]));
			Assert.All(Sent("SceneAdded"), m => Assert.True((bool)m["initialState"]));
			Assert.Contains(Sent("TriggerLoaded"), m => (int)m["triggerID"] == 611 && (string)m["targetID"] == ImageTarget);
			// The cloud trigger's targetID comes from the VuforiaImage record, not from its
			// active-trigger entry.
			Assert.Contains(Sent("TriggerLoaded"), m => (int)m["triggerID"] == 612 && (string)m["targetID"] == CloudTarget);
			Assert.NotNull(Scene(601, ImageTarget));
			Assert.True(Scene(602, CloudTarget).activeSelf);

			Assert.Equal(1, ARCamera.Cloud(CloudTarget, "poster"));
			// Loading involves HTTP fetches spread over frames, so the test polls instead of
			// running a fixed frame count.
			RunUntil(() => Sent("SceneLoaded").Count == 1);

			Assert.Equal(612, (int)Sent("SceneLoaded")[0]["triggerID"]);
			// TriggerLoaded carried CloudTarget, but the SceneLoaded for the cloud trigger reports
			// a null targetID.
			Assert.Equal(JTokenType.Null, Sent("SceneLoaded")[0]["targetID"].Type);
			Assert.Same(Scene(602, CloudTarget).transform, Spawned(6021).transform.parent);
			Assert.Empty(exceptions);
		}

		[Fact]
		public void FoundTriggerLoadsContentLostHidesItAndFoundAgainEnablesIt()
		{
			PutProject();
			StartScene();
			List<string> markers = new List<string>();
			// These handlers record the order of found and lost events across the whole test.
			AlbetiaSceneManager.Instance.onMarkerFound += s => markers.Add("found " + s.SceneID);
			AlbetiaSceneManager.Instance.onMarkerLost += s => markers.Add("lost " + s.SceneID);
			OpenCloudReader();
			GameObject scene = Scene(601, ImageTarget);

			Assert.Equal(1, ARCamera.Cloud(ImageTarget, "poster"));
			// One frame is enough to start loading. SceneLoading and the progress indicator show
			// up before any content has arrived.
			Engine.RunFrames(1);

			Assert.True(scene.activeInHierarchy);
			Assert.Equal(new[] { 601 }, Sent("SceneLoading").ConvertAll(m => (int)m["sceneID"]));
			Assert.Equal(ImageTarget, (string)Sent("SceneLoading")[0]["targetID"]);
			// The first SceneEnabled reports sceneCount 0; after content has loaded, re-enabling
			// reports 1 (see the later check).
			Assert.Equal(0, (int)Assert.Single(Sent("SceneEnabled"))["sceneCount"]);
			// While loading, the progress indicator is reparented under the scene. One frame after
			// SceneLoaded it is detached and hidden.
			Assert.Same(scene.transform, progress.transform.parent);
			Assert.True(progress.gameObject.activeSelf);
			Assert.Empty(Sent("SceneLoaded"));

			RunUntil(() => Sent("SceneLoaded").Count == 1);

			Assert.Equal(611, (int)Sent("SceneLoaded")[0]["triggerID"]);
			Assert.Equal(new[] { "found 601" }, markers);
			Assert.All(new[] { 6011, 6012, 6013, 6014, 6015, 6016, 6017 }, id => Assert.Same(scene.transform, Spawned(id).transform.parent));
			Transform picture = Spawned(6011).transform;
			// The saved position is (0.25, 0.5, 0.1) and the result is (-0.25, 0.5, 0.1): x is
			// negated and y and z are kept. The scale string "2" becomes a uniform 2.
			Assert.Equal(new Vector3(-0.25f, 0.5f, 0.1f), picture.localPosition);
			Assert.Equal(new Vector3(2, 2, 2), picture.localScale);
			Engine.RunFrames(1);
			Assert.Null(progress.transform.parent);
			Assert.False(progress.gameObject.activeSelf);

			// Losing the target hides the scene and sends SceneUnloaded and SceneDisabled, but no
			// second SceneLoading.
			Assert.Equal(1, ARCamera.Lose(ImageTarget));
			Engine.RunFrames(1);

			Assert.False(scene.activeInHierarchy);
			Assert.Equal(1, (int)Assert.Single(Sent("SceneUnloaded"))["sceneCount"]);
			Assert.Equal(601, (int)Assert.Single(Sent("SceneDisabled"))["sceneID"]);
			Assert.Equal(new[] { "found 601", "lost 601" }, markers);

			Assert.Equal(1, ARCamera.See(ImageTarget));
			Engine.RunFrames(1);

			Assert.True(scene.activeInHierarchy);
			Assert.Equal(new[] { 0, 1 }, Sent("SceneEnabled").ConvertAll(m => (int)m["sceneCount"]));
			// When the target is seen again, the loaded content is reused. SceneLoaded is sent
			// again while SceneLoading stays at one.
			Assert.Equal(2, Sent("SceneLoaded").Count);
			Assert.Single(Sent("SceneLoading"));
			Assert.Equal(new[] { "found 601", "lost 601", "found 601" }, markers);
			Assert.Empty(exceptions);
		}

		[Fact]
		public void EachContentKindSpawnsUnderTheScene()
		{
			LoadImageScene();

			// Object 6016 is saved with Display "hidden", so it spawns inactive until a page
			// command enables it.
			GameObject hidden = Spawned(6016);
			Assert.False(hidden.activeSelf);
			Page("OnEnableSceneObject", "{\"sceneObjectID\":6016}");
			Assert.True(hidden.activeSelf);

			GameObject picture = Spawned(6011);
			Assert.NotNull(picture.GetComponent<MeshFilter>());
			// The width of 3 here and the height of 2 checked below both come from PNG_3X2 as
			// served for File 6201.
			Assert.Equal(3, picture.GetComponent<Renderer>().material.mainTexture.width);
			// Clicking opens the content's Event URL in a new web view.
			picture.GetComponent<AlbetiaClickableObject>().PerformAction();
			Assert.Contains(UniWebViewStandIn.Live, v => v.Url == "http://127.0.0.1:9/shop");

			GameObject button = Spawned(6012);
			Assert.Equal("Buy", button.name);
			Assert.Equal(2, button.GetComponent<Renderer>().material.mainTexture.height);
			Assert.NotNull(button.GetComponent<AlbetiaClickableObject>());

			GameObject youTube = Spawned(6013);
			Assert.Equal("Clip", youTube.name);
			Assert.True(youTube.activeSelf);
			// The YouTubeVideo content gets a renderer but no texture.
			Assert.Null(youTube.GetComponent<Renderer>().material.mainTexture);
			Assert.NotNull(youTube.GetComponent<AlbetiaClickableObject>());

			GameObject video = Spawned(6014);
			Assert.NotNull(video.GetComponent<AlbetiaVideoController>());
			Material chroma = video.GetComponent<Renderer>().material;
			Assert.Equal("Albetia/ChromaKey", chroma.shader.name);
			// ChromaKeyHex "00ff00" turns into Color.green on the _MaskCol property.
			Assert.Equal(Color.green, chroma.GetColor("_MaskCol"));

			GameObject model = Spawned(6015);
			Assert.Equal("Box", model.name);
			// The model's data Name "Box" and its g3dj node "Cube" produce the path
			// Root_Norm_Box/Node_Cube.
			Assert.NotNull(model.transform.Find("Root_Norm_Box/Node_Cube"));

			// Content 6107 has no Filename, yet its object still spawns under the data Name.
			Assert.Equal("Empty", Spawned(6019).name);

			// ARContent 6199 is never served, so object 6017 spawns bare, with no children and no
			// renderer.
			GameObject unknown = Spawned(6017);
			Assert.Equal(0, unknown.transform.childCount);
			Assert.Null(unknown.GetComponent<Renderer>());
			Assert.Empty(exceptions);
		}

		[Fact]
		public void VersionChangeReloadsChangedObjectsAddsNewAndRemovesDeleted()
		{
			LoadImageScene();
			GameObject scene = Scene(601, ImageTarget);
			GameObject moved = Spawned(6011);
			GameObject recontented = Spawned(6012);
			GameObject deleted = Spawned(6013);
			GameObject untouched = Spawned(6014);

			// The version in active triggers goes from 1 to 2, and the scene file carries version
			// 2 as well.
			PutActiveTriggers(2);
			Put("api/Scene/601.json", "{\"Version\":\"2\",\"Triggers\":[611],\"SceneObjects\":[6011,6012,6014,6015,6016,6017,6018]}");
			// Only 6011's transform changes, so the same GameObject is kept and moved. The x value
			// "1" becomes -1.
			PutObject(6011, 6101, "visible", "1", "0", "0", "1");
			// Object 6012 switches its content from 6102 to 6106, so it is destroyed and respawned
			// without the "Buy" name.
			PutObject(6012, 6106, "visible", "0", "0", "0", "1");
			// Object 6018 is new and uses content 6102, so it spawns named "Buy".
			PutObject(6018, 6102, "visible", "0", "0", "0", "1");
			// The update is expected within these five seconds of game time; RunUntil then waits
			// for SceneUpdated.
			Engine.RunSeconds(5.0f);
			RunUntil(() => Sent("SceneUpdated").Count == 1);
			// Unity runs Destroy at the end of a frame, and the null checks below depend on that
			// extra frame.
			Engine.RunFrames(1);

			Assert.Equal(601, (int)Sent("SceneUpdated")[0]["sceneID"]);
			Assert.Same(moved, Spawned(6011));
			Assert.Equal(new Vector3(-1, 0, 0), moved.transform.localPosition);
			Assert.Same(untouched, Spawned(6014));
			// Unity's overloaded == reports a destroyed object as null, while Assert.Null would
			// still see the live C# reference.
			Assert.True(recontented == null);
			Assert.NotEqual("Buy", Spawned(6012).name);
			Assert.True(deleted == null);
			Assert.Null(Spawned(6013));
			Assert.Equal("Buy", Spawned(6018).name);
			Assert.Same(scene.transform, Spawned(6018).transform.parent);

			// Every object deleted.
			PutActiveTriggers(3);
			// An empty SceneObjects list must remove every spawned object.
			Put("api/Scene/601.json", "{\"Version\":\"3\",\"Triggers\":[611],\"SceneObjects\":[]}");
			Engine.RunSeconds(5.0f);
			RunUntil(() => Sent("SceneUpdated").Count == 2);
			Engine.RunFrames(1);

			Assert.True(moved == null);
			Assert.Null(Spawned(6018));
			Assert.Empty(exceptions);
		}

		[Fact]
		public void PageCommandsEnableAndDisableScenes()
		{
			LoadImageScene();
			GameObject scene = Scene(601, ImageTarget);
			GameObject cloudScene = Scene(602, CloudTarget);

			Page("OnDisableScene", "{\"sceneID\":601}");
			Assert.False(scene.activeSelf);
			Assert.Equal(601, (int)Assert.Single(Sent("SceneDisabled"))["sceneID"]);
			Page("OnEnableScene", "{\"sceneID\":601}");
			Assert.True(scene.activeInHierarchy);
			// Re-enabling a scene whose target is still found sends another SceneLoaded.
			Assert.Equal(2, Sent("SceneLoaded").Count);

			Page("OnDisableAllScenes", "{}");
			Assert.False(scene.activeSelf);
			Assert.False(cloudScene.activeSelf);
			// The extra entry for scene 603 arrives after OnDisableAllScenes, so it is added with
			// initialState false.
			PutActiveTriggers(1, ",{\"SceneID\":603,\"SceneVersion\":1,\"TriggerID\":631,\"TriggerTarget\":\"img603\",\"ImageWidth\":1,\"ImageHeight\":1}");
			Engine.RunSeconds(5.0f);
			RunUntil(() => Sent("SceneAdded").Count == 3);
			Assert.False((bool)Sent("SceneAdded")[2]["initialState"]);

			// OnEnableAllNewScenes affects only scenes added afterwards: 604 starts enabled while
			// 601 stays off.
			Page("OnEnableAllNewScenes", "{}");
			PutActiveTriggers(1, ",{\"SceneID\":604,\"SceneVersion\":1,\"TriggerID\":641,\"TriggerTarget\":\"img604\",\"ImageWidth\":1,\"ImageHeight\":1}");
			Engine.RunSeconds(5.0f);
			RunUntil(() => Sent("SceneAdded").Count == 4);
			Assert.True((bool)Sent("SceneAdded")[3]["initialState"]);
			Assert.False(scene.activeSelf);

			Page("OnEnableAllScenes", "{}");
			Assert.True(scene.activeInHierarchy);
			Assert.True(cloudScene.activeSelf);
			// OnEnableAllScenes also turns on 603, which was added while disabled.
			Assert.True(Scene(603, "img603").activeSelf);
			Assert.Empty(exceptions);
		}

		[Fact]
		public void PageCommandsEnableAndDisableObjectsAndContent()
		{
			LoadImageScene();

			// The ARContent commands below reach objects through their content: 6102 is 6012's
			// content and 6101 is 6011's.
			Page("OnDisableSceneObject", Obj(6011));
			Assert.False(Shown(6011));
			Page("OnEnableSceneObject", Obj(6011));
			Assert.True(Shown(6011));
			Page("OnDisableActiveSceneObject", Obj(6012));
			Assert.False(Shown(6012));
			Page("OnEnableActiveSceneObject", Obj(6012));
			Assert.True(Shown(6012));
			Page("OnDisableARContent", Content(6102));
			Assert.False(Shown(6012));
			Page("OnEnableARContent", Content(6102));
			Assert.True(Shown(6012));
			Page("OnDisableActiveARContent", Content(6101));
			Assert.False(Shown(6011));
			Page("OnEnableActiveARContent", Content(6101));
			Assert.True(Shown(6011));
			// Object 6016 started hidden, and enabling all active objects shows it.
			Page("OnEnableAllActiveSceneObjects", "{}");
			Assert.True(Shown(6016));

			// With the trigger lost the scene is not active: the Active commands leave it alone.
			Page("OnDisableSceneObject", Obj(6016));
			Page("OnDisableARContent", Content(6101));
			ARCamera.Lose(ImageTarget);
			Engine.RunFrames(1);
			Page("OnEnableActiveSceneObject", Obj(6016));
			Page("OnEnableActiveARContent", Content(6101));
			Page("OnEnableAllActiveSceneObjects", "{}");
			Page("OnDisableActiveSceneObject", Obj(6012));
			Page("OnDisableActiveARContent", Content(6102));
			Assert.False(Shown(6016));
			Assert.False(Shown(6011));
			Assert.True(Shown(6012));
			// The non-Active command works no matter whether the scene is active.
			Page("OnEnableAllSceneObjects", "{}");
			Assert.True(Shown(6016));
			Assert.True(Shown(6011));
			Assert.Empty(exceptions);
		}

		// ---- helpers ----

		/// <summary>
		/// The host's scene 1 with the scene-loader adapter, its CMSApplication pointed at the
		/// stand-in (set after Instance is first read, as that read may load Resources/ProjectData):
		/// the application fetch ends in the adapter starting the assembly.
		/// </summary>
		private void StartScene()
		{
			// The application file has to be served before BuildARScene, because building starts
			// the application fetch.
			Put("api/Application/" + Project + ".json", "{\"ID\":" + Project + ",\"Title\":\"Scenes\"}");
			Scenes.BuildARScene("scene", server.BaseUrl);
			CMSApplication.Instance.baseApiURL = server.BaseUrl.TrimEnd('/');
			CMSApplication.Instance.projectID = Project;
			progress = SceneLoadingIndicator.Instance.progress;
			page = HTMLTemplate.Instance.GetComponentInChildren<UniWebView>();
		}

		/// <summary>
		/// Waits for both triggers, then the page opens the cloud reader, which turns on image
		/// recognition (the trackers follow the camera from then on).
		/// </summary>
		private void OpenCloudReader()
		{
			RunUntil(() => Sent("TriggerLoaded").Count == 2);
			Page("OnEnableCloudAugmentation", "{\"x\":1080,\"y\":1920}");
		}

		/// <summary>The camera finds the image target: scene 601 loads its content.</summary>
		private void LoadImageScene()
		{
			PutProject();
			StartScene();
			OpenCloudReader();
			Assert.Equal(1, ARCamera.Cloud(ImageTarget, "poster"));
			RunUntil(() => Sent("SceneLoaded").Count == 1);
		}

		/// <summary>The page sends an action to the app through the albetia scheme.</summary>
		private static void Page(string action, string parameters)
		{
			// params carries raw JSON that is not URL-encoded. The frame that follows lets the app
			// handle the action.
			Assert.NotNull(UniWebViewStandIn.Navigate("albetia://x?action=" + action + "&params=" + parameters));
			Engine.RunFrames(1);
		}

		/// <summary>The payloads of the page's JSMessage('unity&lt;name&gt;', …) calls, in order.</summary>
		private List<JObject> Sent(string name)
		{
			List<JObject> found = new List<JObject>();
			// For Sent("SceneLoaded"), a script "JSMessage('unitySceneLoaded','{…}')" matches, and
			// the substring drops the prefix and the final two characters "')" to leave the JSON.
			string prefix = "JSMessage('unity" + name + "','";

			foreach (string script in page.EvaluatedScripts)
			{
				if (script.StartsWith(prefix, StringComparison.Ordinal))
				{
					found.Add(JObject.Parse(script.Substring(prefix.Length, script.Length - prefix.Length - 2)));
				}
			}

			return found;
		}

		private static string Obj(int sceneObjectID)
		{
			return "{\"sceneObjectID\":" + sceneObjectID + "}";
		}

		private static string Content(int arContentID)
		{
			return "{\"arContentID\":" + arContentID + "}";
		}

		private static bool Shown(int sceneObjectID)
		{
			return Spawned(sceneObjectID).activeSelf;
		}

		private static GameObject Spawned(int sceneObjectID)
		{
			return AlbetiaSceneManager.Instance.FindSceneObject(sceneObjectID);
		}

		/// <summary>The scene's parent object under the trigger header of that target.</summary>
		private static GameObject Scene(int sceneID, string target)
		{
			// The header name uses the TRIGGER_IMG_ prefix for both the image target and the cloud
			// target.
			foreach (TriggerHeader header in UnityEngine.Object.FindObjectsOfType<TriggerHeader>())
			{
				if (header.name == "TRIGGER_IMG_" + target)
				{
					Transform scene = header.transform.Find("Parent/Normal/SCENE_PARENT_" + sceneID);
					// The result is null when the header exists but holds no parent for that
					// scene.
					return scene != null ? scene.gameObject : null;
				}
			}

			return null;
		}

		/// <summary>
		/// Scene 601 on the image target img601 holds one object of each kind; scene 602 on the
		/// cloud trigger 612 (VuforiaImage 613, target cloud613) holds one picture.
		/// </summary>
		private void PutProject()
		{
			PutActiveTriggers(1);
			Put("api/Trigger/612.json", "{\"ID\":612,\"Title\":\"Poster\",\"VuforiaImage\":613}");
			Put("api/VuforiaImage/613.json", "{\"ProcessStatus\":\"success\",\"VuforiaData\":{\"target_record\":{\"target_id\":\"" + CloudTarget + "\"}},\"ImageWidth\":300,\"ImageHeight\":300}");

			Put("api/Scene/601.json", "{\"Version\":\"1\",\"Triggers\":[611],\"SceneObjects\":[6011,6012,6013,6014,6015,6016,6017,6019]}");
			Put("api/Scene/602.json", "{\"Version\":\"1\",\"Triggers\":[612],\"SceneObjects\":[6021]}");

			PutObject(6011, 6101, "visible", "0.25", "0.5", "0.1", "2");
			PutObject(6012, 6102, "visible", "0", "0", "0", "1");
			PutObject(6013, 6103, "visible", "0", "0", "0", "1");
			PutObject(6014, 6104, "visible", "0", "0", "0", "1");
			PutObject(6015, 6105, "visible", "0", "0", "0", "1");
			PutObject(6016, 6106, "hidden", "0", "0", "0", "1");
			PutObject(6017, 6199, "visible", "0", "0", "0", "1");
			PutObject(6019, 6107, "visible", "0", "0", "0", "1");
			// Scene 602's only object reuses content 6106, the plain Object2D.
			PutObject(6021, 6106, "visible", "0", "0", "0", "1");

			Put("api/ARContent/6101.json", "{\"ID\":6101,\"Type\":\"Object2D\",\"Image\":6201,\"Event\":{\"URL\":\"http://127.0.0.1:9/shop\"}}");
			Put("api/ARContent/6102.json", "{\"ID\":6102,\"Type\":\"ObjectButton\",\"Title\":\"Buy\",\"Image\":6201,\"Event\":{\"URL\":\"http://127.0.0.1:9/buy\"}}");
			Put("api/ARContent/6103.json", "{\"ID\":6103,\"Type\":\"YouTubeVideo\",\"Title\":\"Clip\",\"YouTubeURL\":\"https://www.youtube.com/watch?v=abc\"}");
			Put("api/ARContent/6104.json", "{\"ID\":6104,\"Type\":\"ObjectVideo\",\"Title\":\"Greenscreen\",\"ChromaKeyHex\":\"00ff00\",\"Slope\":\"0.2\",\"Threshold\":\"0.5\",\"Video\":6202}");
			Put("api/ARContent/6105.json", "{\"ID\":6105,\"Type\":\"Object3D\",\"Data\":{\"Name\":\"Box\",\"Filename\":\"media/box.g3dj\"},\"Object3DAnimation\":{\"HasAnimation\":false}}");
			Put("api/ARContent/6106.json", "{\"ID\":6106,\"Type\":\"Object2D\",\"Image\":6201}");
			Put("api/ARContent/6107.json", "{\"ID\":6107,\"Type\":\"Object3D\",\"Data\":{\"Name\":\"Empty\"}}");
			Put("api/File/6201.json", "{\"Filename\":\"media/picture.png\"}");
			Put("api/File/6202.json", "{\"Filename\":\"media/clip.mp4\"}");
			PutBytes("media/picture.png", Convert.FromBase64String(PNG_3X2));
			PutBytes("media/clip.mp4", new byte[] { 0, 0, 0, 24, 102, 116, 121, 112 });
			Put("media/box.g3dj", "{\"version\":[0,1],\"id\":\"box\",\"nodes\":[{\"id\":\"Cube\"}]}");
		}

		/// <summary>The project's active triggers, scene 601 at the given version.</summary>
		private void PutActiveTriggers(int version601, string more = "")
		{
			// Only scene 601's version can vary. The text in more is appended raw, so it must
			// start with a comma.
			Put("api/ActiveTriggers/" + Project + ".json", "[" +
				"{\"SceneID\":601,\"SceneVersion\":" + version601 + ",\"TriggerID\":611,\"TriggerTarget\":\"" + ImageTarget + "\",\"ImageWidth\":200,\"ImageHeight\":100}," +
				"{\"SceneID\":602,\"SceneVersion\":1,\"TriggerID\":612,\"TriggerTarget\":null}" + more + "]");
		}

		/// <summary>A saved scene object at (x, y, z) with a uniform scale.</summary>
		private void PutObject(int id, int arContent, string display, string x, string y, string z, string scale)
		{
			// TransformData holds ten strings: x, y and z, four fixed values, then the scale
			// repeated three times.
			Put("api/SceneObject/" + id + ".json", "{\"ID\":" + id + ",\"Saved\":\"1\",\"Display\":\"" + display + "\",\"ARContent\":" + arContent +
				",\"TransformNode\":{\"TransformData\":[\"" + x + "\",\"" + y + "\",\"" + z + "\",\"0\",\"0\",\"0\",\"1\",\"" + scale + "\",\"" + scale + "\",\"" + scale + "\"]}}");
		}

		private void Put(string relativePath, string text)
		{
			PutBytes(relativePath, System.Text.Encoding.UTF8.GetBytes(text));
		}

		/// <summary>Writes beside the file and renames it over, so the server never reads half of it.</summary>
		private void PutBytes(string relativePath, byte[] data)
		{
			string path = Path.Combine(contentRoot, relativePath);
			// The temporary ".new" file sits in the target's own directory, so the rename stays on
			// one volume.
			string written = path + ".new";
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(written, data);

			// File.Move throws when the destination exists, so an existing file is overwritten
			// with File.Replace instead.
			if (File.Exists(path))
			{
				File.Replace(written, path, null);
			}
			else
			{
				File.Move(written, path);
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Albetia.Tests
{
	/// <summary>
	/// Taps, swipes, object actions, timed action lists and hotspots, driven as the AR scene holds them:
	/// the clickable-object manager with its camera, content assembled from the CMS stand-in, and the
	/// page's messages raised through the web view.
	/// </summary>
	public class ActionTests : StandInTest
	{
		/// <summary>
		/// Used both in the ActiveTriggers path and in the CMSApplication setup, so the trigger
		/// list the app asks for is the one written; SceneID names the single scene that list
		/// points to.
		/// </summary>
		private const int ProjectID = 9;
		private const int SceneID = 901;

		// A 1 x 1 PNG.
		private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==";

		private readonly string contentRoot;
		/// <summary>
		/// Stays null in the tests that never call StartArScene (the action list and the hotspot),
		/// which is why Dispose checks it.
		/// </summary>
		private CmsServer.Server server;
		/// <summary>
		/// Set by StartArScene or LookDownCamera directly; PagePoint projects through it, so it
		/// must be set before any tap on an object.
		/// </summary>
		private Camera camera;

		public ActionTests()
		{
			contentRoot = Path.Combine(DataPath, "cms");
		}

		[Fact]
		public void TapOnObjectWithExternalUrlActionShowsItInTemplateViewAndTapOnEmptySpaceDoesNothing()
		{
			// Object 11 sits at the marker's centre with an onTap action that opens a URL.
			SceneObject(11, 0, "{\"Event\":\"onTap\",\"Type\":\"externalURL\",\"URL\":\"https://example.org/t9-tap\"}");
			StartArScene(11);

			// Page point (10, 10) is near the top-left corner, away from the centred object, so
			// nothing should be hit.
			Tap(10, 10);
			// Two frames give a stray action time to run before the URL is checked.
			Engine.RunFrames(2);
			Assert.Null(MainView().Url);

			TapOn(11);
			Assert.Equal("https://example.org/t9-tap", MainView().Url);
		}

		[Fact]
		public void TapsWithShowHideAndToggleActionsShowAndScaleTheHiddenTargetSceneObject()
		{
			// Three controls at x = -2, 0 and 2 act on object 14; the target shares x = 0 with
			// control 12 but lies at z = 3, so from the downward camera their page points differ.
			SceneObject(11, -2, "{\"Event\":\"onTap\",\"Type\":\"hideSceneObject\",\"SceneObject\":14}");
			SceneObject(12, 0, "{\"Event\":\"onTap\",\"Type\":\"showSceneObject\",\"SceneObject\":14}");
			SceneObject(13, 2, "{\"Event\":\"onTap\",\"Type\":\"toggleSceneObject\",\"SceneObject\":14}");
			// Object 14 has no action and is marked hidden, so it starts inactive.
			SceneObject(14, 0, null, 3, hidden: true);
			StartArScene(11, 12, 13, 14);
			Transform target = Find(14).transform;
			Assert.False(target.gameObject.activeSelf, "the CMS marks it hidden");

			TapOn(12);
			// Two seconds let the show animation finish; the thresholds 0.99 and 0.01 leave room
			// for an animation that ends just short of its value.
			Engine.RunSeconds(2);
			Assert.True(target.gameObject.activeSelf, "show switches it on");
			Assert.True(target.localScale.x > 0.99f, "show grows it to its recorded scale");

			TapOn(11);
			Engine.RunSeconds(2);
			Assert.True(target.localScale.x < 0.01f, "hide shrinks the target");

			TapOn(13);
			Engine.RunSeconds(2);
			Assert.True(target.localScale.x > 0.99f, "toggle grows a shrunk target");

			TapOn(13);
			Engine.RunSeconds(2);
			Assert.True(target.localScale.x < 0.01f, "toggle shrinks a shown target");
		}

		[Fact]
		public void TapOnClickablePictureOpensItsUrlInExternalView()
		{
			// Write creates the folders and returns the path (no .json suffix, since the path is
			// not under api/); the file is then overwritten with the PNG bytes.
			File.WriteAllBytes(Write("pic.png", string.Empty), Convert.FromBase64String(Png));
			Write("api/File/31", "{\"ID\":31,\"Filename\":\"pic.png\"}");
			// ARContent 22 is a picture whose Image is file 31 and whose Event carries the URL to
			// open.
			Write("api/ARContent/22", "{\"ID\":22,\"Type\":\"Object2D\",\"Image\":31,\"Event\":{\"URL\":\"https://example.org/t9-picture\"}}");
			Write("api/ARContent/23", "{\"ID\":23,\"Type\":\"YouTubeVideo\",\"Title\":\"Clip\",\"YouTubeURL\":\"https://www.youtube.com/watch?v=t9clip\"}");
			// Object 11 shows ARContent 22 at the centre, object 12 the YouTube content 23 at x =
			// 2.
			SceneObject(11, 0, null, 0, 22);
			SceneObject(12, 2, null, 0, 23);
			StartArScene(11, 12);

			TapOn(11);

			UniWebView external = View("External_Web");
			Assert.NotNull(external);
			Assert.Equal("https://example.org/t9-picture", external.Url);
			// The picture's URL opens in the separate External_Web view with its toolbar, while
			// the main WebView stays hidden.
			Assert.True(external.ToolBarShown);
			Assert.False(MainView().IsShown);

			// on a YouTube plane (its thumbnail can't be fetched here) a tap opens the video's page
			TapOn(12);
			Assert.Equal("https://www.youtube.com/watch?v=t9clip", View("External_Web").Url);
		}

		[Fact]
		public void SwipeRunsTheObjectsOnSwipeActionOfThatDirectionOnly()
		{
			SceneObject(11, 0, "{\"Event\":\"onSwipeLeft\",\"Type\":\"externalURL\",\"URL\":\"https://example.org/t9-swipe\"}");
			StartArScene(11);
			// Page point over object 11; both swipes start there and run 300 page pixels along x.
			Vector2 start = PagePoint(Find(11));

			// A swipe to the right must not fire the onSwipeLeft action.
			Swipe(start, start + new Vector2(300, 0));
			Engine.RunFrames(2);
			Assert.Null(MainView().Url);

			// Page x grows to the right, so subtracting 300 is a leftward swipe and fires the
			// action.
			Swipe(start, start - new Vector2(300, 0));
			Engine.RunFrames(2);
			Assert.Equal("https://example.org/t9-swipe", MainView().Url);
		}

		[Fact]
		public void ActionListRunsItsActionsForTheHeaderEventAfterTheirDelayAndNotForOtherEvents()
		{
			List<string> custom = new List<string>();
			// A new key on each run, so the factory registered below cannot meet an earlier
			// registration under the same name.
			string key = "T9Record" + Guid.NewGuid().ToString("N");
			AlbetiaActionGenerator.AddCustomAction(key, new RecordingFactory(custom));

			GameObject content = new GameObject("Content");
			AlbetiaActionHeader header = content.AddComponent<AlbetiaActionHeader>();
			header.sceneObjectDatabaseID = 9101;
			// Added twice, as a reload of the content does: the actions still run once.
			for (int i = 0; i < 2; i++)
			{
				// Both entries fire on OnVisible: a VisitExternalURL delayed 0.5 seconds and the
				// recording action. Current hands AddAction the parsed root node.
				AlbetiaActionExecutor.FindNewExecutor(9100).AddAction(header, new AlbetiaJSON(
					"[{\"OnEvent\":\"OnVisible\",\"Action\":{\"Type\":\"VisitExternalURL\",\"Delay\":0.5,\"URL\":\"https://example.org/t9-list\"}}," +
					"{\"OnEvent\":\"OnVisible\",\"Action\":{\"Type\":\"" + key + "\"}}]").Current);
			}
			HTMLTemplate template = HTMLTemplate.Instance;

			// Start raises OnLoaded, SetActive(false) OnInvisible: neither is the list's event.
			Engine.RunFrames(1);
			// Deactivating raises OnInvisible, which neither entry listens for.
			content.SetActive(false);
			Engine.RunSeconds(1);
			Assert.Null(template.CurrentURL);
			Assert.Empty(custom);

			// Reactivating raises OnVisible. The recording action has no delay and has already run
			// before any frame passes.
			content.SetActive(true);
			Assert.Single(custom);
			// At 0.4 seconds the 0.5-second delay has not passed, so no URL yet.
			Engine.RunSeconds(0.4f);
			Assert.Null(template.CurrentURL);

			// At 0.6 seconds in total the delayed URL is shown, and the list has still run only
			// once despite being added twice.
			Engine.RunSeconds(0.2f);
			Assert.Equal("https://example.org/t9-list", template.CurrentURL);
			Assert.Single(custom);
		}

		[Fact]
		public void YoutubeHotspotShowsItsTextureTintsOnTouchAndShowsItsPlayerOnceSetUp()
		{
			// The plane from GetPlane sits at the origin, straight below this camera.
			camera = LookDownCamera();
			GameObject spot = AlbetiaHelper.GetPlane();
			Renderer renderer = spot.GetComponent<Renderer>();
			renderer.material = new Material(Shader.Find("Standard"));
			Texture2D texture = new Texture2D(2, 2);
			YoutubeHotspot hotspot = spot.AddComponent<YoutubeHotspot>();
			hotspot.defaultTex = texture;

			// The first frame lets the hotspot's Start put defaultTex on the material.
			Engine.RunFrames(1);
			Assert.Same(texture, renderer.material.mainTexture);

			Vector3 point = camera.WorldToScreenPoint(spot.transform.position);
			Engine.Touch(point.x, point.y);
			// One frame after the touch the plane is tinted blue, and no URL opens because no
			// player is set up yet.
			Engine.RunFrames(1);
			Assert.Equal(Color.blue, renderer.material.color);
			Assert.Null(HTMLTemplate.Instance.CurrentURL);

			// The tint lasts one frame and returns to white.
			Engine.RunFrames(1);
			Assert.Equal(Color.white, renderer.material.color);

			// Once a player URL is set, the next touch opens it in the main WebView.
			hotspot.SetupYoutubePlayer("https://example.org/t9-video", "video");
			Engine.Touch(point.x, point.y);
			Engine.RunFrames(1);
			Assert.Equal("https://example.org/t9-video", MainView().Url);

			// With two hotspots in the scene, a tap on one runs its action once.
			GameObject other = AlbetiaHelper.GetPlane();
			// A second plane at x = 1.5 has a different screen point, so the touch below reaches
			// only the counting hotspot.
			other.transform.position = new Vector3(1.5f, 0, 0);
			CountingHotspot counting = other.AddComponent<CountingHotspot>();
			point = camera.WorldToScreenPoint(other.transform.position);
			Engine.Touch(point.x, point.y);
			Engine.RunFrames(1);
			Assert.Equal(1, counting.actions);
		}

		public override void Dispose()
		{
			// Base clean-up runs first; the CMS server, if any, is stopped afterwards.
			base.Dispose();

			if (server != null)
			{
				server.Stop();
			}
		}

		// The CMS stand-in: a scene object holding the picture (ARContent 21, a plain Object2D unless
		// another is given) at x along the marker, with the given action; shown unless marked hidden.
		private void SceneObject(int id, float x, string action, float z = 0, int arContent = 21, bool hidden = false)
		{
			// Rewritten on every call with the same text, so any object may use content 21.
			Write("api/ARContent/21", "{\"ID\":21,\"Type\":\"Object2D\"}");
			// The first three TransformData entries place the object at (x, 0, z); the other seven
			// are the same for every object. F keeps the numbers in invariant form inside the
			// JSON.
			Write("api/SceneObject/" + id, "{\"ID\":" + id + ",\"Saved\":\"1\",\"Display\":\"" + (hidden ? "hidden" : "visible") + "\",\"ARContent\":" + arContent +
				(action != null ? ",\"Action\":" + action : string.Empty) +
				",\"TransformNode\":{\"TransformData\":[\"" + F(x) + "\",\"0\",\"" + F(z) + "\",\"0\",\"0\",\"0\",\"1\",\"1\",\"1\",\"1\"]}}");
		}

		// Scene 1's parts for taps: the AR camera looking down on the marker, the clickable-object
		// manager casting from it, the project's settings; then one image-target scene with those
		// objects is assembled and the page reports its size. No image-target manager is placed, so
		// the trigger's content shows as soon as it is built (no camera tracking is needed).
		private void StartArScene(params int[] sceneObjects)
		{
			// Project 9's active trigger list names scene 901 and trigger 801, and the scene
			// record lists that trigger.
			Write("api/ActiveTriggers/" + ProjectID, "[{\"SceneID\":" + SceneID + ",\"SceneVersion\":1,\"TriggerID\":801,\"TriggerTarget\":\"t9-target\",\"ImageWidth\":100,\"ImageHeight\":100}]");
			// The ids are joined into the scene's SceneObjects array, for example 11, 12 and 13
			// give [11,12,13].
			Write("api/Scene/" + SceneID, "{\"ID\":" + SceneID + ",\"Version\":\"1\",\"Triggers\":[801],\"SceneObjects\":[" + string.Join(",", sceneObjects) + "]}");
			server = new CmsServer.Server(contentRoot);
			server.Start();

			camera = LookDownCamera();
			AlbetiaClickableObjectManager manager = new GameObject("ClickableObjectManager").AddComponent<AlbetiaClickableObjectManager>();
			manager.castingCamera = camera;

			new GameObject("CMSApplication").AddComponent<CMSApplication>();
			// BaseUrl ends with a slash, which is trimmed before it becomes the app's API base.
			CMSApplication.Instance.baseApiURL = server.BaseUrl.TrimEnd('/');
			CMSApplication.Instance.projectID = ProjectID;

			// One frame so the newly added components have started before assembly begins.
			Engine.RunFrames(1);
			AlbetiaSceneManager.Instance.BeginAssembly();
			// Pumps frames until every listed scene object can be found, with 5 as RunUntil's
			// limit; one more frame then settles them.
			RunUntil(() => Array.TrueForAll(sceneObjects, id => Find(id) != null), 5);
			Engine.RunFrames(1);

			// The page reports a document the size of the screen, which is what PagePoint assumes.
			Page("OnEnableCloudAugmentation", "{\"x\":" + Screen.width + ",\"y\":" + Screen.height + "}");
		}

		private static Camera LookDownCamera()
		{
			GameObject arCamera = new GameObject("ARCamera");
			arCamera.transform.position = new Vector3(0, 5, 0);
			// Pitching 90 degrees makes the camera at height 5 look straight down, so objects on
			// the marker plane project by their x and z.
			arCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
			return arCamera.AddComponent<Camera>();
		}

		private static GameObject Find(int sceneObjectID)
		{
			return AlbetiaSceneManager.Instance.FindSceneObject(sceneObjectID);
		}

		// The page point (origin top left, the document the size of the screen) over the object.
		private Vector2 PagePoint(GameObject target)
		{
			Vector3 screen = camera.WorldToScreenPoint(target.transform.position);
			// Screen y grows upward from the bottom, page y downward from the top. With a screen
			// 600 high, a screen y of 100 becomes page y 500.
			return new Vector2(screen.x, Screen.height - screen.y);
		}

		private void TapOn(int sceneObjectID)
		{
			Vector2 point = PagePoint(Find(sceneObjectID));
			Tap(point.x, point.y);
			// One frame so the tap's action has run before the caller checks its effect.
			Engine.RunFrames(1);
		}

		private static void Tap(float x, float y)
		{
			Page("OnTap", "{\"touchX\":" + F(x) + ",\"touchY\":" + F(y) + "}");
		}

		private static void Swipe(Vector2 down, Vector2 up)
		{
			// OnMouseClick takes an array holding one press-and-release pair.
			Page("OnMouseClick", "[{\"mouseDownX\":" + F(down.x) + ",\"mouseDownY\":" + F(down.y) + ",\"mouseUpX\":" + F(up.x) + ",\"mouseUpY\":" + F(up.y) + "}]");
		}

		private static string F(float value)
		{
			// Invariant culture always writes a point as the decimal mark, so 1.5 never appears as
			// "1,5" and breaks the JSON.
			return value.ToString(CultureInfo.InvariantCulture);
		}

		private static void Page(string action, string json)
		{
			// The JSON is escaped so its braces, quotes and colons arrive as one params value.
			UniWebViewStandIn.Navigate("albetia://page?action=" + action + "&params=" + Uri.EscapeDataString(json));
		}

		private static UniWebView MainView()
		{
			return View("WebView");
		}

		private static UniWebView View(string name)
		{
			// The first live view whose GameObject has the given name.
			return UniWebViewStandIn.Live.Find(view => view.gameObject.name == name);
		}

		private string Write(string path, string json)
		{
			// Slashes become the platform separator, and only api/ paths get .json: "api/File/31"
			// is stored as api/File/31.json, while "pic.png" keeps its name.
			string file = Path.Combine(contentRoot, path.Replace('/', Path.DirectorySeparatorChar) + (path.StartsWith("api/") ? ".json" : string.Empty));
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, json);
			return file;
		}

		/// <summary>
		/// Counts PerformAction calls; setup and update do nothing, so only the tap's effect is
		/// measured.
		/// </summary>
		private class CountingHotspot : BaseHotspot
		{
			public int actions;

			public override void PerformAction()
			{
				actions++;
			}

			public override void PerformSetup()
			{
			}

			public override void PerformUpdate()
			{
			}
		}

		/// <summary>
		/// Hands every generated action the same shared list, so the test sees each run.
		/// </summary>
		private class RecordingFactory : BaseActionFactory
		{
			private readonly List<string> runs;

			public RecordingFactory(List<string> runs)
			{
				this.runs = runs;
			}

			public override BaseAction GenerateAction(AlbetiaActionGenerator.ActionHeaderEvent actionEvent, AlbetiaJSONValue json)
			{
				return new RecordingAction(actionEvent, runs);
			}
		}

		private class RecordingAction : BaseAction
		{
			private readonly List<string> runs;

			public RecordingAction(AlbetiaActionGenerator.ActionHeaderEvent headerEvent, List<string> runs) : base(headerEvent)
			{
				this.runs = runs;
			}

			protected override void OnAction()
			{
				// Records the header event the action fired for.
				runs.Add(Event.ToString());
			}
		}
	}
}

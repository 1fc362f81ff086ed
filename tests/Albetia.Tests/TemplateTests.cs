using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Vuforia;
using Vuforia.StandIn;
using Xunit;

namespace Albetia.Tests
{
	/// <summary>
	/// The HTML template page and the page bridge, driven on the objects scene 1 holds for the html
	/// adapter, against the CMS stand-in serving content written for each test.
	/// </summary>
	public class TemplateTests : StandInTest
	{
		/// <summary>
		/// Every record App writes names this home page, and the template URL carries it as
		/// homepageid.
		/// </summary>
		private const int HomePageID = 7;
		/// <summary>
		/// The theme every record points at; the constructor writes a page there so it loads.
		/// </summary>
		private const string TemplatePath = "template/page.html";

		/// <summary>
		/// Temporary CMS content folder, unique to this test instance.
		/// </summary>
		private readonly string contentRoot;
		private readonly List<CmsServer.Server> servers = new List<CmsServer.Server>();
		/// <summary>
		/// The server StartScene reuses; null makes the next StartScene start a new one.
		/// </summary>
		private CmsServer.Server cms;
		/// <summary>
		/// Only set by the API-version test, and disposed only when set.
		/// </summary>
		private ApiVersionServer oldApi;

		public TemplateTests()
		{
			// Resets shared web view, camera and share state so views and shares from an earlier
			// test don't leak into MainView or NativeShare.LastShare.
			ARCamera.Reset();
			UniWebViewStandIn.Reset();
			NativeShare.Reset();
			contentRoot = Path.Combine(Path.GetTempPath(), "albetia-t5-cms-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(contentRoot);
			Write(TemplatePath, "<html><body>template</body></html>");
		}

		public override void Dispose()
		{
			base.Dispose();

			foreach (CmsServer.Server server in servers)
			{
				server.Stop();
			}

			if (oldApi != null)
			{
				oldApi.Dispose();
			}

			// Deletion failures, such as a file still held open, are swallowed so cleanup never
			// fails a test.
			try
			{
				Directory.Delete(contentRoot, true);
				Directory.Delete(DataPath, true);
			}
			catch (Exception)
			{
			}
		}

		// ---- start-up through the template ----

		[Fact]
		public void StartUpLoadsTheTemplateAndItsFinishedLoadingStartsAssemblyAndReportsTheFirstRun()
		{
			// The app record and one active trigger share the ID, so assembly has a scene to add
			// once it is allowed to.
			App(5101);
			Write("api/ActiveTriggers/5101.json", "[" + TriggerEntry(5101, "t5-target-5101") + "]");
			Scene s = StartScene(5101);

			// Waits until the template view has been given its URL.
			RunUntil(() => MainView() != null && MainView().Url != null);
			Assert.Equal(BaseUrl + "/" + TemplatePath + "?appid=5101&homepageid=" + HomePageID, MainView().Url);
			// Lets any error answers arrive; if the notification shows, its text becomes the
			// assertion message.
			Settle();
			Assert.False(s.Notification.parent.activeSelf, s.Notification.message.text);
			Assert.True(s.LoadingScreen.activeSelf);
			// No scene is announced until the page reports it finished loading.
			Assert.DoesNotContain(Scripts(), js => js.StartsWith("JSMessage('unitySceneAdded'"));

			Page("OnUIContentFinishedLoading");

			Assert.False(s.LoadingScreen.activeSelf);
			Assert.True(MainView().IsShown);
			// First run for this server and project.
			Assert.Contains("JSMessage('unityDeviceInfo','{\"isFirstRun\":true}')", Scripts());
			RunUntil(() => Scripts().Exists(js => js.StartsWith("JSMessage('unitySceneAdded','{\"sceneID\":5101,")));

			// A second finished-loading report in the same run is no longer a first run.
			Page("OnUIContentFinishedLoading");
			Assert.Equal("JSMessage('unityDeviceInfo','{\"isFirstRun\":false}')", Scripts().FindLast(js => js.Contains("unityDeviceInfo")));
		}

		[Fact]
		public void FirstRunIsKeptPerServerAndProject()
		{
			// The app started again on the same device: the same project on the same server is not
			// a first run, another project or the same project on another server is.
			App(5111);
			// Two projects on one server; 5112 is only started after 5111 has been seen.
			App(5112);
			StartAndFinishLoading(5111);
			Assert.Contains("JSMessage('unityDeviceInfo','{\"isFirstRun\":true}')", Scripts());

			// Restart keeps DataPath, where the first-run state survives.
			Restart();
			StartAndFinishLoading(5111);
			Assert.Contains("JSMessage('unityDeviceInfo','{\"isFirstRun\":false}')", Scripts());

			Restart();
			StartAndFinishLoading(5112);
			Assert.Contains("JSMessage('unityDeviceInfo','{\"isFirstRun\":true}')", Scripts());

			Restart();
			// Dropping cms makes StartScene start a second server on another base URL over the
			// same content, so project 5111 is new to it.
			cms = null;
			StartAndFinishLoading(5111);
			Assert.NotEqual(servers[0].BaseUrl, servers[1].BaseUrl);
			Assert.Contains("JSMessage('unityDeviceInfo','{\"isFirstRun\":true}')", Scripts());
		}

		[Theory]
		[InlineData("{\"Title\":\"gone\",\"HomePageID\":7,\"Theme\":\"template/page.html\"}")]
		[InlineData(null)]
		public void ARecordWithoutIDOrA404ShowsTheAppIsNoLongerAvailable(string record)
		{
			// The null case writes no record, so the server answers 404.
			if (record != null)
			{
				Write("api/Application/5121.json", record);
			}

			Scene s = StartScene(5121);

			RunUntil(() => s.Notification.parent.activeSelf);
			Assert.Contains("no longer available", s.Notification.message.text);
			Settle();
			// The template is never loaded and the loading screen stays up.
			Assert.Null(MainView().Url);
			Assert.True(s.LoadingScreen.activeSelf);
		}

		[Fact]
		public void AnAPIVersionOtherThan2ShowsTheUpdateError()
		{
			// Serves a valid record, but with API version 1.9 in every response header.
			oldApi = new ApiVersionServer("1.9", "{\"ID\":5131,\"HomePageID\":7,\"Theme\":\"template/page.html\"}");
			// Built straight against the version server, so no CMS server is started.
			Scene s = BuildScene(5131, oldApi.BaseUrl, false);

			RunUntil(() => s.Notification.parent.activeSelf);
			Assert.Contains("An updated version of this app is available", s.Notification.message.text);
			Settle();
			Assert.Null(MainView().Url);
		}

		[Fact]
		public void ATemplatePageThatFailsToLoadShowsTheError()
		{
			// The theme points at a file never written, so the template request gets 404.
			Write("api/Application/5135.json", "{\"ID\":5135,\"HomePageID\":7,\"Theme\":\"template/missing.html\"}");
			Scene s = StartScene(5135);

			RunUntil(() => s.Notification.parent.activeSelf);
			// The template load is still attempted at the theme URL before the error shows.
			Assert.Equal(BaseUrl + "/template/missing.html?appid=5135&homepageid=7", MainView().Url);
			Assert.Contains("404", s.Notification.message.text);
		}

		[Fact]
		public void WithForceHideTemplateARStartsAtOnceWithoutThePage()
		{
			App(5141);
			Write("api/ActiveTriggers/5141.json", "[" + TriggerEntry(5141, "t5-target-5141") + "]");
			// With forceHideTemplate set, nothing waits for the page to load.
			Scene s = StartScene(5141, true);

			// Assembly starts without any OnUIContentFinishedLoading being sent.
			RunUntil(() => Scripts().Exists(js => js.StartsWith("JSMessage('unitySceneAdded','{\"sceneID\":5141,")));
			Assert.False(s.LoadingScreen.activeSelf);
			Assert.True(s.Cloud.IsEnabled);
			Assert.True(s.Reco.CloudRecoEnabled);
			Assert.Null(MainView().Url);
			Assert.False(MainView().IsShown);
		}

		// ---- the bridge ----

		[Fact]
		public void EachSchemeReachesItsSubscribersWithItsParamsAndAppEventsReachThePage()
		{
			// Holds the name each scheme's callback last received.
			Dictionary<UnityJSComm.Schemes, string> received = new Dictionary<UnityJSComm.Schemes, string>();

			foreach (UnityJSComm.Schemes scheme in Enum.GetValues(typeof(UnityJSComm.Schemes)))
			{
				// current is captured per iteration so each lambda records under its own scheme.
				UnityJSComm.Schemes current = scheme;
				UnityJSComm.Instance.AddSchemeCallback(current, json => received[current] = json["name"].GetString());
			}

			foreach (UnityJSComm.Schemes scheme in Enum.GetValues(typeof(UnityJSComm.Schemes)))
			{
				// Sent as the page does: the JSON URL-encoded.
				Page(scheme.ToString(), "{\"name\":\"" + scheme + " & co\"}");
			}

			foreach (UnityJSComm.Schemes scheme in Enum.GetValues(typeof(UnityJSComm.Schemes)))
			{
				// Page encodes params with Uri.EscapeDataString, so " & co" travels as %20%26%20co
				// and the ampersand is not taken as a query separator; the decoded name must match
				// exactly.
				Assert.Equal(scheme + " & co", received[scheme]);
			}

			// An image trigger coming in is an app event the page hears of.
			TriggerHeader.CreateOrFind(5151, "t5-target-5151", 200, 100);
			// The trigger's ID and target reach the page as a unityTriggerLoaded message.
			Assert.Contains("JSMessage('unityTriggerLoaded','{\"triggerID\":5151,\"targetID\":\"t5-target-5151\"}')", Scripts());
		}

		// ---- open a URL from the page ----

		[Fact]
		public void PageOpensURLsInTheBrowserAndInTheExternalViewWhoseClosingShowsTheTemplateAgain()
		{
			StartAndFinishLoading(5161);
			UniWebView main = MainView();

			// URLs travel Base64-encoded in the url parameter; the external-browser action hands
			// the decoded URL to the engine.
			Page("OnOpenUrlExternalBrowser", "{\"url\":\"" + Base64("https://example.invalid/page?a=1") + "\"}");
			Assert.Equal("https://example.invalid/page?a=1", Engine.LastOpenedURL);

			string inside = BaseUrl + "/" + TemplatePath + "?inside=1";
			// The internal-browser action opens a second web view, with a toolbar, over the
			// template.
			Page("OnOpenUrlInternalBrowser", "{\"url\":\"" + Base64(inside) + "\"}");
			UniWebView external = UniWebViewStandIn.Live.Find(v => v != main);
			Assert.NotNull(external);
			Assert.Equal(inside, external.Url);
			Assert.True(external.ToolBarShown);
			// The template is hidden at once, while the external view shows only after frames run.
			Assert.False(main.IsShown);
			RunUntil(() => external.IsShown);
			Assert.Same(external, UniWebViewStandIn.Topmost);

			// Closing the topmost view hides it and its toolbar and shows the template again.
			UniWebViewStandIn.Close();

			Assert.False(external.IsShown);
			Assert.False(external.ToolBarShown);
			Assert.True(main.IsShown);
			Assert.Same(main, UniWebViewStandIn.Topmost);
		}

		// ---- screenshot and share ----

		[Fact]
		public void TakeScreenshotWritesANumberedPngAndHandsItToTheShareSheet()
		{
			StartAndFinishLoading(5171);

			Page("OnTakeScreenshot");
			RunUntil(() => NativeShare.LastShare != null);
			string first = NativeShare.LastShare;

			// The screenshot is written directly under DataPath.
			Assert.Equal(Path.GetFullPath(DataPath), Path.GetFullPath(Path.GetDirectoryName(first)));
			Assert.Matches("^screenshot[0-9]+\\.png$", Path.GetFileName(first));
			Assert.True(File.Exists(first));

			Page("OnTakeScreenshot");
			// The second share is a different file, so the numbered names don't overwrite the
			// first screenshot.
			RunUntil(() => NativeShare.LastShare != first);
			Assert.True(File.Exists(NativeShare.LastShare));
		}

		// ---- page taps ----

		[Fact]
		public void PageTapIsMappedToScreenCoordinatesWithTheDocumentSize()
		{
			StartAndFinishLoading(5181);
			List<Vector2> taps = new List<Vector2>();
			// Collects the screen points the input manager raises for page taps.
			AlbetiaInputManager.Instance.onMouseInputEvent += p => taps.Add(p);

			// A 640x360 document on the 1280x720 screen: twice the size, y counted from the bottom.
			Page("OnEnableCloudAugmentation", "{\"x\":640,\"y\":360}");
			// touchX loses its fraction, so 100.9 gives 100 and 100 × 1280/640 = 200; y is
			// flipped, (360 − 60) × 720/360 = 600.
			Page("OnTap", "{\"touchX\":100.9,\"touchY\":60}");

			Assert.Single(taps);
			Assert.Equal(200f, taps[0].x, 3);
			Assert.Equal(600f, taps[0].y, 3);

			// A square 360x360 document: x is stretched by 1280/360 and y by 720/360.
			Page("OnEnableCloudAugmentation", "{\"x\":360,\"y\":360}");
			Page("OnTap", "{\"touchX\":90,\"touchY\":60}");
			// 90 × 1280/360 = 320, and (360 − 60) × 720/360 = 600 again.
			Assert.Equal(320f, taps[1].x, 3);
			Assert.Equal(600f, taps[1].y, 3);
		}

		// ---- custom scene events ----

		[Fact]
		public void PlayAnimationEventPlaysTheNamedAnimationOnTheActiveScenesModels()
		{
			App(5191);
			Write("api/ActiveTriggers/5191.json", "[" + TriggerEntry(5191, "t5-target-5191") + "]");
			// One scene on the trigger, holding one scene object whose content is an animated
			// Object3D that starts paused.
			Write("api/Scene/5191.json", "{\"ID\":5191,\"Version\":\"1\",\"Triggers\":[5191],\"SceneObjects\":[5192]}");
			Write("api/SceneObject/5192.json", "{\"ID\":5192,\"Saved\":\"1\",\"Display\":\"visible\",\"ARContent\":5193,\"TransformNode\":{\"TransformData\":[\"0\",\"0\",\"0\",\"0\",\"0\",\"0\",\"1\",\"1\",\"1\",\"1\"]}}");
			Write("api/ARContent/5193.json", "{\"ID\":5193,\"Type\":\"Object3D\",\"Title\":\"model\",\"Data\":{\"Name\":\"model.g3dj\",\"Filename\":\"files/model.g3dj\"},\"Object3DAnimation\":{\"HasAnimation\":true,\"Delay\":0,\"PlayState\":\"paused\",\"StartState\":\"forward\"}}");
			// The sample model and texture are copied into this test's content so the model's file
			// resolves.
			CopySample("files/sample.g3dj", "files/model.g3dj");
			CopySample("files/sample.png", "files/sample.png");

			StartAndFinishLoading(5191);
			ShowTarget("t5-target-5191");
			AlbetiaG3DJAnimationController model = null;
			// Waits until the model's controller exists and is active under the shown target.
			RunUntil(() => (model = UnityEngine.Object.FindObjectOfType<AlbetiaG3DJAnimationController>()) != null && model.gameObject.activeInHierarchy);
			Engine.RunFrames(2);
			// PlayState paused keeps the model still after loading.
			Assert.False(model.IsPlaying);

			Page("OnSceneEvent", "{\"eventType\":\"PlayAnimation\",\"animationName\":\"No Such Take\"}");
			// A name the model has no animation for leaves it stopped.
			Assert.False(model.IsPlaying);

			Page("OnSceneEvent", "{\"eventType\":\"PlayAnimation\",\"animationName\":\"Take 001\",\"isLooping\":false}");
			Assert.True(model.IsPlaying);
			float start = model.KeyTime;
			Engine.RunSeconds(0.25f);
			// While playing, KeyTime advances over a quarter second of engine time.
			Assert.True(model.KeyTime > start);
		}

		// ---- the quiz ----

		[Fact]
		public void QuizIsFilledFromThePageRidesOnTheFoundMarkerAndATapReachesTheAnswer()
		{
			App(5201);
			Write("api/ActiveTriggers/5201.json", "[" + TriggerEntry(5201, "t5-target-5201") + "]");
			Write("api/Scene/5201.json", "{\"ID\":5201,\"Version\":\"1\",\"Triggers\":[5201],\"SceneObjects\":[]}");
			Scene s = StartAndFinishLoading(5201);
			TemplateQuestionListener quiz = s.Quiz;

			// Texts go as Base64; answer4 is absent and only two sizes are given.
			Page("OnCustomApp", "{\"question\":\"" + Base64("Which?") + "\",\"answer1\":\"" + Base64("One") + "\",\"answer2\":\"" + Base64("Two") + "\",\"answer3\":\"" + Base64("Three") + "\","
				+ "\"questionSize\":12,\"answer2Size\":9,\"Transform\":[0.1,0,0.2,0,0,0,1,2,3,4],\"isHidden\":false}");
			Assert.Equal("Which?", quiz.question.text);
			Assert.Equal("Two", quiz.answer2.text);
			// A missing answer shows NO DATA.
			Assert.Equal("NO DATA", quiz.answer4.text);
			Assert.Equal(12, quiz.question.fontSize);
			Assert.Equal(9, quiz.answer2.fontSize);
			// answer1 had no size in the message and keeps 7.
			Assert.Equal(7, quiz.answer1.fontSize);
			// The Transform array's first three values give the panel's position and its last
			// three, 2, 3 and 4, its scale.
			Assert.Equal(new Vector3(0.1f, 0, 0.2f), quiz.parent.transform.localPosition);
			Assert.Equal(new Vector3(2, 3, 4), quiz.parent.transform.localScale);
			Assert.True(quiz.parent.activeSelf);
			// With no marker found, the quiz is parked 10000 units up.
			Assert.Equal(10000f, quiz.transform.position.y);

			ShowTarget("t5-target-5201");
			RunUntil(() => quiz.transform.parent != null);
			// Finding the marker reparents the quiz under the active scene's Parent.
			Assert.Same(AlbetiaSceneManager.Instance.ActiveScenes[0].Parent.transform, quiz.transform.parent);

			// The page reports taps in document pixels; its document is the screen's size (see
			// ShowTarget), so only y flips.
			Vector3 point = Camera.main.WorldToScreenPoint(quiz.answer3.transform.position);
			Page("OnTap", "{\"touchX\":" + Mathf.Round(point.x) + ",\"touchY\":" + Mathf.Round(720 - point.y) + "}");
			Assert.True(quiz.answer3.GetComponent<QuasatroTouchable>().IsTouched);
			// Only the answer under the tap is touched.
			Assert.False(quiz.answer1.GetComponent<QuasatroTouchable>().IsTouched);

			Page("OnCustomApp", "{\"isHidden\":true}");
			Assert.False(quiz.parent.activeSelf);
			// Hiding the panel also clears the touched answer.
			Assert.False(quiz.answer3.GetComponent<QuasatroTouchable>().IsTouched);

			ARCamera.Lose("t5-target-5201");
			// Losing the marker detaches the quiz and parks it again.
			RunUntil(() => quiz.transform.parent == null);
			Assert.Equal(10000f, quiz.transform.position.y);
		}

		// ---- the alternate bridge ----

		[Fact]
		public void JSCommProcessListenerGetsEachMessageIDOnceAndThePageGetsTheAck()
		{
			List<int> got = new List<int>();
			// Registers for OnCaptureScreenshot under the albetia listener, recording each message
			// ID.
			JSCommProcess.Instance.AddListener(JSCommProcess.ProcessListener.albetia, JSCommProcess.Scheme.OnCaptureScreenshot, m => got.Add(m.ID));

			NavigateTo("albetia://OnCaptureScreenshot?ID=5211");
			NavigateTo("albetia://OnCaptureScreenshot?ID=5211");
			NavigateTo("albetia://OnCaptureScreenshot?ID=5212");

			// The repeated 5211 reaches the listener only once.
			Assert.Equal(new List<int> { 5211, 5212 }, got);
			List<string> acks = Scripts().FindAll(js => js.StartsWith("OnUnitySchemaAck("));
			// Every navigation is acknowledged in arrival order, the duplicate included.
			Assert.Equal(3, acks.Count);
			Assert.Equal("OnUnitySchemaAck('albetia',5211)", acks[0]);
			Assert.Equal("OnUnitySchemaAck('albetia',5211)", acks[1]);
			Assert.Equal("OnUnitySchemaAck('albetia',5212)", acks[2]);
		}

		// ---- the scene ----

		private sealed class Scene
		{
			/// <summary>
			/// Handles to the objects the tests assert on, filled by BuildScene.
			/// </summary>
			public CMSApplication App;
			public HTMLTemplateAdapter Adapter;
			public GameObject LoadingScreen;
			public AlbetiaImageTargetManager Cloud;
			public CloudRecoBehaviour Reco;
			public AlbetiaGenericNotificationListener Notification;
			public TemplateQuestionListener Quiz;
		}

		private string BaseUrl
		{
			// Requires cms to have been started by StartScene.
			get { return cms.BaseUrl.TrimEnd('/'); }
		}

		private Scene StartScene(int projectID, bool forceHideTemplate = false)
		{
			// One server per test, started on first use and kept across Restart.
			if (cms == null)
			{
				cms = new CmsServer.Server(contentRoot);
				cms.Start();
				servers.Add(cms);
			}

			return BuildScene(projectID, BaseUrl, forceHideTemplate);
		}

		/// <summary>Starts the scene and lets the page load and report that its content finished loading.</summary>
		private Scene StartAndFinishLoading(int projectID)
		{
			// An existing record is kept, so tests that wrote their own content before calling are
			// not overwritten.
			if (!File.Exists(Path.Combine(contentRoot, "api/Application/" + projectID + ".json")))
			{
				App(projectID);
			}

			Scene s = StartScene(projectID);
			RunUntil(() => MainView() != null && MainView().Url != null);
			Page("OnUIContentFinishedLoading");
			Assert.True(MainView().IsShown);
			return s;
		}

		/// <summary>The app is started again on the same device: a fresh engine, the same data folder.</summary>
		private void Restart()
		{
			// Engine.Reset drops all objects; setting the same data path back lets the new start
			// find the first-run state saved there.
			Engine.Reset();
			Engine.PersistentDataPath = DataPath;
			// Web views and camera are reset so MainView is the new template's view.
			UniWebViewStandIn.Reset();
			ARCamera.Reset();
		}

		/// <summary>
		/// Scene 1 with the html adapter: its roots built inactive with their inspector fields set and
		/// woken together, as a scene load does. CMSApplication reads its build info when first
		/// asked for, so the server and project are set after that.
		/// </summary>
		private static Scene BuildScene(int projectID, string baseApiURL, bool forceHideTemplate)
		{
			Scene s = new Scene();
			List<GameObject> roots = new List<GameObject>();

			s.App = Inactive("AlbetiaApplication", roots).AddComponent<CMSApplication>();
			// No autobuild file, no cache and threaded requests, so every start fetches from the
			// server in the background.
			s.App.autobuild = false;
			s.App.performCaching = false;
			s.App.isThreaded = true;

			AlbetiaHTTPManager http = Inactive("AlbetiaHTTPManager", roots).AddComponent<AlbetiaHTTPManager>();
			// pingURL is the server root with its slash.
			http.pingURL = baseApiURL + "/";

			GameObject canvas = Inactive("Canvas", roots);
			canvas.AddComponent<Canvas>();
			s.LoadingScreen = Child(canvas, "LoadingScreen");
			s.Adapter = Inactive("AlbetiaAdapter", roots).AddComponent<HTMLTemplateAdapter>();
			s.Adapter.loadingScreen = s.LoadingScreen;
			s.Adapter.forceHideTemplate = forceHideTemplate;

			GameObject arCamera = Inactive("AlbetiaARCamera", roots);
			// The camera sits one unit above the origin, rotated 90° about x so it looks straight
			// down.
			arCamera.transform.localPosition = new Vector3(0, 1, 0);
			arCamera.transform.localRotation = Quaternion.Euler(90, 0, 0);
			arCamera.AddComponent<Camera>();
			VuforiaBehaviour vuforia = arCamera.AddComponent<VuforiaBehaviour>();

			AlbetiaAugmentationController controller = Inactive("AlbetiaAugmentationController", roots).AddComponent<AlbetiaAugmentationController>();
			controller.singleAugmentationOnly = true;
			s.Cloud = Inactive("AlbetiaCloudAugmentation", roots).AddComponent<AlbetiaImageTargetManager>();
			s.Cloud.arBehave = vuforia;
			controller.cloudAugmentation = s.Cloud;
			GameObject reco = Inactive("AlbetiaCloudRecognition", roots);
			s.Reco = reco.AddComponent<CloudRecoBehaviour>();
			// The cloud handler reports recognitions to the image target manager.
			reco.AddComponent<AlbetiaVuforiaCloudHandler>().manager = s.Cloud;

			GameObject quiz = Inactive("QuizTemplate", roots);
			s.Quiz = quiz.AddComponent<TemplateQuestionListener>();
			// The quiz panel starts inactive until the page fills it.
			GameObject panel = Child(quiz, "Panel", false);
			s.Quiz.parent = panel;
			s.Quiz.question = Child(panel, "Question").AddComponent<Text>();
			// Answers sit 0.2 apart along x.
			s.Quiz.answer1 = Answer(panel, "Answer1", -0.3f);
			s.Quiz.answer2 = Answer(panel, "Answer2", -0.1f);
			s.Quiz.answer3 = Answer(panel, "Answer3", 0.1f);
			s.Quiz.answer4 = Answer(panel, "Answer4", 0.3f);

			GameObject notifications = Child(canvas, "Notifications");
			// The notification panel starts inactive and only shows when an error is reported.
			GameObject notice = Child(notifications, "Panel", false);
			s.Notification = notifications.AddComponent<AlbetiaGenericNotificationListener>();
			s.Notification.parent = notice;
			s.Notification.messageType = Child(notice, "Type").AddComponent<Text>();
			s.Notification.message = Child(notice, "Message").AddComponent<Text>();
			s.Notification.retry = Child(notice, "Retry").AddComponent<Button>();

			// Roots are woken only after every field is set.
			foreach (GameObject root in roots)
			{
				root.SetActive(true);
			}

			Assert.Same(s.App, CMSApplication.Instance);
			s.App.baseApiURL = baseApiURL;
			s.App.projectID = projectID;
			return s;
		}

		private static Text Answer(GameObject panel, string name, float x)
		{
			Text text = Child(panel, name).AddComponent<Text>();
			text.transform.localPosition = new Vector3(x, 0, 0);
			// Colliders 0.18 wide between answers 0.2 apart leave a 0.02 gap, so a tap on one
			// never hits its neighbour.
			text.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.18f, 0.05f, 0.1f);
			text.gameObject.AddComponent<QuasatroTouchable>();
			return text;
		}

		private static GameObject Child(GameObject parent, string name, bool active = true)
		{
			GameObject go = new GameObject(name);
			// worldPositionStays false keeps the child's transform relative to its parent.
			go.transform.SetParent(parent.transform, false);
			go.SetActive(active);
			return go;
		}

		// ---- content, page and camera ----

		private void App(int id)
		{
			// The application record with its ID, the shared home page and the template theme.
			Write("api/Application/" + id + ".json", "{\"ID\":" + id + ",\"HomePageID\":" + HomePageID + ",\"Theme\":\"" + TemplatePath + "\"}");
		}

		private static string TriggerEntry(int id, string target)
		{
			// Scene and trigger share the ID; the target is the name ShowTarget and ARCamera use.
			return "{\"SceneID\":" + id + ",\"SceneVersion\":1,\"TriggerID\":" + id + ",\"TriggerTarget\":\"" + target + "\",\"ImageWidth\":400,\"ImageHeight\":300}";
		}

		private void Write(string path, string text)
		{
			string full = Path.Combine(contentRoot, path);
			// Creates the folders of the path first.
			Directory.CreateDirectory(Path.GetDirectoryName(full));
			File.WriteAllText(full, text);
		}

		private void CopySample(string samplePath, string path)
		{
			string sample = Path.Combine(SampleContent(), samplePath);
			string full = Path.Combine(contentRoot, path);
			Directory.CreateDirectory(Path.GetDirectoryName(full));
			// Overwrites any earlier copy.
			File.Copy(sample, full, true);
		}

		/// <summary>stubs/CmsServer/content, found upwards from the test assembly.</summary>
		private static string SampleContent()
		{
			DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);

			// Walks up until a folder holding the sample content is found; reaching the root
			// leaves dir null, which the assert reports.
			while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "stubs", "CmsServer", "content")))
			{
				dir = dir.Parent;
			}

			Assert.NotNull(dir);
			return Path.Combine(dir.FullName, "stubs", "CmsServer", "content");
		}

		private static string Base64(string text)
		{
			// Base64 of the text's ASCII bytes, the form the url, question and answer fields take.
			return Convert.ToBase64String(Encoding.ASCII.GetBytes(text));
		}

		/// <summary>The template's web view: the first one made.</summary>
		private static UniWebView MainView()
		{
			List<UniWebView> live = UniWebViewStandIn.Live;
			// null before any view is made.
			return live.Count > 0 ? live[0] : null;
		}

		/// <summary>The page navigates to an albetia:// link with the action and its URL-encoded parameters.</summary>
		private static void Page(string action, string parameters = null)
		{
			HTMLTemplate template = HTMLTemplate.Instance;
			Assert.NotNull(template);
			// Only the parameters are URL-encoded; the action goes in as it is.
			string url = "albetia://page?action=" + action + (parameters == null ? string.Empty : "&params=" + Uri.EscapeDataString(parameters));
			// Navigate returns the view the link went to; null fails the call.
			Assert.NotNull(UniWebViewStandIn.Navigate(url));
		}

		private static void NavigateTo(string url)
		{
			Assert.NotNull(HTMLTemplate.Instance);
			// The URL is sent exactly as given, for bridges with their own query form.
			Assert.NotNull(UniWebViewStandIn.Navigate(url));
		}

		private static List<string> Scripts()
		{
			List<string> scripts = new List<string>();

			foreach (UniWebView view in UniWebViewStandIn.Live)
			{
				// All live views in creation order, so the template's scripts come first.
				scripts.AddRange(view.EvaluatedScripts);
			}

			return scripts;
		}

		/// <summary>Runs a few frames with real time between them, so answers on their way arrive.</summary>
		private static void Settle()
		{
			// 30 frames with 5 ms between them, about 150 ms of real time for threaded answers.
			for (int i = 0; i < 30; i++)
			{
				Engine.RunFrames(1);
				Thread.Sleep(5);
			}
		}

		/// <summary>The page opens the cloud reader and the camera recognises the target.</summary>
		private static void ShowTarget(string target)
		{
			// Waits for a trigger header so a target is known before recognition.
			RunUntil(() => UnityEngine.Object.FindObjectsOfType<TriggerHeader>().Length > 0);
			// A 1280×720 document matches the screen, so tap coordinates map one to one apart from
			// the y flip.
			Page("OnEnableCloudAugmentation", "{\"x\":1280,\"y\":720}");
			Engine.RunFrames(1);
			Assert.Equal(1, ARCamera.Cloud(target, "{}"));
		}

		/// <summary>
		/// A server on a free loopback port that answers every /api/Application request with the
		/// record and the given cms-api-version header, and anything else with 404.
		/// </summary>
		private sealed class ApiVersionServer : IDisposable
		{
			private readonly HttpListener listener = new HttpListener();

			public ApiVersionServer(string version, string record)
			{
				// A free loopback port from FreePort.
				BaseUrl = "http://127.0.0.1:" + FreePort();
				listener.Prefixes.Add(BaseUrl + "/");
				listener.Start();

				Thread thread = new Thread(() =>
				{
					while (listener.IsListening)
					{
						try
						{
							// GetContext blocks until a request; after Stop it throws, the catch
							// swallows it and the loop ends as IsListening turns false.
							HttpListenerContext context = listener.GetContext();
							// Any path under /api/Application/ gets the record with 200;
							// everything else gets a 404 body.
							bool app = context.Request.RawUrl.StartsWith("/api/Application/");
							byte[] body = Encoding.UTF8.GetBytes(app ? record : "{\"code\":404}");
							context.Response.StatusCode = app ? 200 : 404;
							// Every response, the 404 too, carries the version header.
							context.Response.Headers["cms-api-version"] = version;
							context.Response.ContentLength64 = body.Length;
							context.Response.OutputStream.Write(body, 0, body.Length);
							context.Response.Close();
						}
						catch (Exception)
						{
						}
					}
				});
				// A background thread never keeps the test process alive.
				thread.IsBackground = true;
				thread.Start();
			}

			public string BaseUrl { get; private set; }

			public void Dispose()
			{
				try
				{
					// Stop ends the listening loop; errors on an already closed listener are
					// ignored.
					listener.Stop();
					listener.Close();
				}
				catch (Exception)
				{
				}
			}
		}
	}
}

// The host example's scenes: each builder makes the GameObjects a Unity scene would hold, puts the
// project's components on them and fills their inspector fields, and nothing more.
using System.Collections.Generic;
using System.IO;
using Albetia;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Vuforia;

public static class Scenes
{
	/// <summary>The atlas folder under Resources that the loading animation plays (src/Resources/LoadingSpinner).</summary>
	public const string LoadingAtlas = "LoadingSpinner";

	// A loaded Unity scene wakes with its fields already filled in. Here each root is built
	// inactive and switched on once the whole scene stands, in the order it was made.
	private static List<GameObject> wakeOrder = new List<GameObject>();

	/// <summary>Scene 0 is the launcher, scene 1 the AR scene.</summary>
	public static void Register(List<string> serverEndpoints, string adapter, string pingUrl)
	{
		Engine.RegisterScene(0, () => BuildLauncher(serverEndpoints));
		Engine.RegisterScene(1, () => BuildARScene(adapter, pingUrl));
	}

	/// <summary>
	/// Scene 0: the server and project dropdowns, the launch button, the noTemplate toggle, the
	/// loading canvas, the notification panel and ApplicationView. The connection check asks the
	/// first server, so it stays on this machine.
	/// </summary>
	public static void BuildLauncher(List<string> serverEndpoints)
	{
		wakeOrder.Clear();

		AlbetiaHTTPManager http = Root("AlbetiaHTTPManager").AddComponent<AlbetiaHTTPManager>();
		http.pingURL = serverEndpoints.Count > 0 ? serverEndpoints[0] : null;

		GameObject canvas = Root("Canvas");
		canvas.AddComponent<Canvas>();
		Dropdown serverList = AddDropdown(canvas, "serverList");
		Dropdown projectList = AddDropdown(canvas, "projectList");
		Button launch = AddButton(canvas, "launch", "Launch");
		Toggle noTemplate = Child(canvas, "noTemplate").AddComponent<Toggle>();
		AddText(noTemplate.gameObject, "Label", "Start without the template");
		AddNotificationPanel(canvas, 0);

		GameObject loadingCanvas = Root("loadingCanvas");
		loadingCanvas.AddComponent<Canvas>();
		AddText(loadingCanvas, "Label", "Loading");

		ApplicationView view = Root("ApplicationView").AddComponent<ApplicationView>();
		view.loadingCanvas = loadingCanvas;
		view.serverList = serverList;
		view.projectList = projectList;
		view.launchButton = launch;
		view.noTemplate = noTemplate;
		view.serverEndpoints = new List<string>(serverEndpoints);

		launch.onClick.AddListener(view.LaunchProject);

		Wake();
	}

	/// <summary>
	/// Scene 1: CMSApplication, the HTTP manager, one adapter ("html", "scene" or "default"), the
	/// AR camera, the augmentation controller and its cloud, geolocation and beacon managers, the
	/// fixed cylinder target "default", two sample geolocation points, the clickable-object manager, the loading indicator, the
	/// quiz template and the user interface.
	/// </summary>
	public static void BuildARScene(string adapter, string pingUrl)
	{
		wakeOrder.Clear();

		CMSApplication app = Root("AlbetiaApplication").AddComponent<CMSApplication>();
		app.autobuild = File.Exists(Path.Combine(Application.persistentDataPath, "autobuild.json"));
		app.isThreaded = true;
		app.forceUnlit = false;
		app.performCaching = true;
		app.cacheSaveTimer = 10;

		AlbetiaHTTPManager http = Root("AlbetiaHTTPManager").AddComponent<AlbetiaHTTPManager>();
		http.pingURL = pingUrl;

		// The canvas is made here so the adapter can refer to its loading screen; it wakes last.
		GameObject canvas = new GameObject("Canvas");
		canvas.SetActive(false);
		canvas.AddComponent<Canvas>();
		GameObject loadingScreen = Child(canvas, "LoadingScreen");
		AddText(loadingScreen, "Label", "Loading");
		GameObject spinner = Child(loadingScreen, "Spinner");
		spinner.AddComponent<Image>();
		spinner.AddComponent<LoadingAnimator>().atlasName = LoadingAtlas;

		GameObject adapterObject = Root("AlbetiaAdapter");

		if (adapter == "scene")
		{
			adapterObject.AddComponent<SceneLoaderAdapter>();
			loadingScreen.SetActive(false);
		}
		else if (adapter == "default")
		{
			DefaultAlbetiaAdapter events = adapterObject.AddComponent<DefaultAlbetiaAdapter>();
			events.onPostFetchCallback.AddListener(() => loadingScreen.SetActive(false));
		}
		else
		{
			adapterObject.AddComponent<HTMLTemplateAdapter>().loadingScreen = loadingScreen;
		}

		// The AR camera is the first camera, which is the one Camera.main finds.
		GameObject arCameraObject = Root("AlbetiaARCamera");
		arCameraObject.transform.localPosition = new Vector3(0, 1, 0);
		arCameraObject.transform.localRotation = Quaternion.Euler(90, 0, 0);
		Camera arCamera = arCameraObject.AddComponent<Camera>();
		VuforiaBehaviour vuforia = arCameraObject.AddComponent<VuforiaBehaviour>();
		arCameraObject.AddComponent<AlbetiaVuforiaErrorHandler>();
		arCameraObject.AddComponent<CameraScanlineFix>();

		GameObject geoCameraObject = Root("AlbetiaGeolocationCamera");
		Camera geoCamera = geoCameraObject.AddComponent<Camera>();
		geoCameraObject.AddComponent<MoveWithCompass>();

		GameObject beaconCameraObject = Root("AlbetiaBeaconCamera");
		BeaconCamera beaconCamera = beaconCameraObject.AddComponent<BeaconCamera>();
		beaconCameraObject.AddComponent<Camera>();
		GameObject viewTarget = Child(beaconCameraObject, "ViewTarget");
		viewTarget.transform.localPosition = new Vector3(0, 0, 1);

		AlbetiaAugmentationController controller = Root("AlbetiaAugmentationController").AddComponent<AlbetiaAugmentationController>();
		controller.cameraFocusMode = CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO;
		controller.singleAugmentationOnly = true;

		AlbetiaImageTargetManager cloudManager = Root("AlbetiaCloudAugmentation").AddComponent<AlbetiaImageTargetManager>();
		cloudManager.arBehave = vuforia;
		controller.cloudAugmentation = cloudManager;

		GameObject cloudObject = Root("AlbetiaCloudRecognition");
		cloudObject.AddComponent<CloudRecoBehaviour>();
		cloudObject.AddComponent<AlbetiaVuforiaCloudHandler>().manager = cloudManager;

		GameObject cylinder = Root("default");
		cylinder.AddComponent<CylinderTargetBehaviour>().TrackableName = "default";
		cylinder.AddComponent<AlbetiaVuforiaObjectHandler>();
		cylinder.AddComponent<CylinderMarkerTracker>().trackerName = "default";

		GameObject geoObject = Root("AlbetiaGeolocationAugmentation");
		AlbetiaGeolocationManager geoManager = geoObject.AddComponent<AlbetiaGeolocationManager>();
		geoManager.location = geoObject.AddComponent<GeoLocation>();
		geoManager.targetCamera = geoCamera;
		controller.geolocationAugmentation = geoManager;

		AlbetiaBeaconManager beaconManager = Root("AlbetiaBeaconAugmentation").AddComponent<AlbetiaBeaconManager>();
		beaconManager.targetPosition = viewTarget.transform;
		beaconManager.cam = beaconCamera;
		controller.beaconAugmentation = beaconManager;

		Root("AlbetiaClickableObjectManager").AddComponent<AlbetiaClickableObjectManager>().castingCamera = arCamera;

		// A blank placeholder stands in for the texture art of untextured models.
		Texture2D blank = new Texture2D(4, 4);
		blank.name = "DefaultModelTexture";
		Root("AlbetiaPreset").AddComponent<AlbetiaPreset>().defaultModelTexture = blank;

		// The controller's geolocation points: 100 m north and about 760 m east of 47.0, 8.0.
		AddGeolocationPoint(controller, "sample-point-north", 47.0009f, 8.0f, blank);
		AddGeolocationPoint(controller, "sample-point-east", 47.0f, 8.01f, blank);

		Root("FrameRateLimiter").AddComponent<FrameRateLimiter>().framerate = 60;

		// Placed as the scene holds it; it sends through an outside mail server, so nothing here calls it.
		Root("MailSender").AddComponent<MailSender>();

		GameObject progressObject = Root("ProgressIndicator3D", false);
		ProgressIndicator3D progress = progressObject.AddComponent<ProgressIndicator3D>();
		progress.progressCircle = Child(progressObject, "Circle").AddComponent<Image>();
		progress.progressText = AddText(progressObject, "Percent", "0%");

		GameObject sceneLoading = Child(canvas, "SceneLoading", false);
		SceneLoadingIndicator indicator = Root("SceneLoadingIndicator").AddComponent<SceneLoadingIndicator>();
		indicator.controller = sceneLoading;
		indicator.text = AddText(sceneLoading, "Percent", "0%");
		indicator.progress = progress;

		GameObject quiz = Root("QuizTemplate");
		TemplateQuestionListener listener = quiz.AddComponent<TemplateQuestionListener>();
		GameObject panel = Child(quiz, "Panel", false);
		listener.parent = panel;
		listener.question = AddText(panel, "Question", "");
		listener.answer1 = AddAnswer(panel, "Answer1", -0.3f);
		listener.answer2 = AddAnswer(panel, "Answer2", -0.1f);
		listener.answer3 = AddAnswer(panel, "Answer3", 0.1f);
		listener.answer4 = AddAnswer(panel, "Answer4", 0.3f);

		GameObject splash = Child(canvas, "Splash");
		splash.AddComponent<RawImage>();
		splash.AddComponent<AlbetiaSplashScreen>();

		GameObject version = Child(canvas, "Version");
		version.AddComponent<Text>();
		version.AddComponent<VersionReporter>();

		AddNotificationPanel(canvas, 1);

		GameObject modes = Child(canvas, "Modes");
		AddButton(modes, "cloud", "Image recognition").onClick.AddListener(controller.EnableCloudRecognition);
		AddButton(modes, "geolocation", "Geolocation").onClick.AddListener(controller.EnableGeolocationRecognition);
		AddButton(modes, "poi", "Points of interest").onClick.AddListener(controller.EnableGeolocationPOI);
		AddButton(modes, "beacon", "Beacons").onClick.AddListener(controller.EnableBeaconRecognition);
		AddButton(modes, "off", "No augmentation").onClick.AddListener(controller.DisableAllRecognition);
		AddButton(modes, "flash", "Flash").onClick.AddListener(controller.ToggleCameraFlash);

		wakeOrder.Add(canvas);
		Wake();
	}

	// The notification panel: the listener stays awake while its panel comes and goes; Retry
	// loads the scene it is in again, so the app starts over.
	private static void AddNotificationPanel(GameObject canvas, int scene)
	{
		GameObject notifications = Child(canvas, "Notifications");
		GameObject panel = Child(notifications, "Panel", false);
		AlbetiaGenericNotificationListener listener = notifications.AddComponent<AlbetiaGenericNotificationListener>();
		listener.parent = panel;
		listener.messageType = AddText(panel, "Type", "");
		listener.message = AddText(panel, "Message", "");
		listener.retry = AddButton(panel, "Retry", "Retry");
		listener.retry.onClick.AddListener(() => SceneManager.LoadSceneAsync(scene));
	}

	// A geolocation point as the inspector lists it, shown within 150 m. Its augmentation is a
	// prefab, which a scene does not hold awake: a standing 10 m plane with the blank texture.
	private static void AddGeolocationPoint(AlbetiaAugmentationController controller, string name, float latitude, float longitude, Texture2D texture)
	{
		GameObject prefab = AlbetiaHelper.GetPlane(true);
		prefab.name = name;
		prefab.SetActive(false);
		prefab.transform.localScale = new Vector3(10, 10, 10);
		prefab.GetComponent<MeshRenderer>().sharedMaterial = AlbetiaMaterialHelper.GetStandardShader(false, true, true);
		prefab.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = texture;
		controller.Runtime.GeolocationTargets.Add(new GeolocationAugmentationReal { triggerName = name, latitude = latitude, longitude = longitude, radius = 150f, augmentation = prefab });
	}

	// A quiz answer: its text and the collider a tap finds it by.
	private static Text AddAnswer(GameObject panel, string name, float x)
	{
		Text text = AddText(panel, name, "");
		text.transform.localPosition = new Vector3(x, 0, 0);
		text.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.18f, 0.05f, 0.1f);
		text.gameObject.AddComponent<QuasatroTouchable>();
		return text;
	}

	private static Dropdown AddDropdown(GameObject parent, string name)
	{
		Dropdown dropdown = Child(parent, name).AddComponent<Dropdown>();
		dropdown.captionText = AddText(dropdown.gameObject, "Label", "");
		return dropdown;
	}

	private static Button AddButton(GameObject parent, string name, string label)
	{
		Button button = Child(parent, name).AddComponent<Button>();
		AddText(button.gameObject, "Text", label);
		return button;
	}

	private static Text AddText(GameObject parent, string name, string value)
	{
		Text text = Child(parent, name).AddComponent<Text>();
		text.text = value;
		return text;
	}

	// A root of the scene, inactive until the scene wakes (or for good, when it starts inactive).
	private static GameObject Root(string name, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);

		if (active)
		{
			wakeOrder.Add(go);
		}

		return go;
	}

	private static GameObject Child(GameObject parent, string name, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.SetActive(active);
		return go;
	}

	private static void Wake()
	{
		foreach (GameObject root in wakeOrder)
		{
			root.SetActive(true);
		}

		wakeOrder.Clear();
	}
}

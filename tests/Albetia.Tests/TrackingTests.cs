using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Vuforia;
using Vuforia.StandIn;
using Xunit;

namespace Albetia.Tests
{
	/// <summary>
	/// AR tracking and the augmentation modes, driven on the objects an AR scene holds.
	/// </summary>
	public class TrackingTests : StandInTest
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so the static state behind ARCamera and
		/// UniWebViewStandIn is reset before each test.
		/// </summary>
		public TrackingTests()
		{
			ARCamera.Reset();
			UniWebViewStandIn.Reset();
		}

		[Fact]
		public void CloudResultForARegisteredTargetShowsItsSceneAndLoseAndSeeHideAndShowIt()
		{
			ArScene s = BuildScene();
			// Every test runs one frame after activating the scene and before it starts acting on
			// it.
			Engine.RunFrames(1);

			// A scene's trigger registers its target, and the scene hangs under the trigger.
			TriggerHeader trigger = TriggerHeader.CreateOrFind(801, "t8-target-801", 200, 100);
			// A trigger registered without a width and height gets a size of (1,1). Index 1 is the
			// second registration, because the first registration takes index 0.
			TriggerHeader.CreateOrFind(802, "t8-target-802");
			Assert.Equal(new Vector2(1, 1), ((AlbetiaImageAugmentation)s.Cloud.Augmentations[1]).Size);
			GameObject scene = new GameObject("SCENE_PARENT_801");
			trigger.Attach(scene);
			// Cloud results only matter once the page has switched cloud augmentation on; the x
			// and y parameters go to the page message as raw JSON.
			Page("OnEnableCloudAugmentation", "{\"x\":360,\"y\":640}");

			// A name that no trigger registered returns 1 from ARCamera.Cloud. It leaves the
			// attached scene hidden and the controller's active list empty.
			Assert.Equal(1, ARCamera.Cloud("t8-unknown-801", "{}"));
			Engine.RunFrames(1);
			Assert.False(scene.activeInHierarchy);
			Assert.Empty(s.Controller.ActiveAugmentations);

			ARCamera.Cloud("t8-target-801", "{}");
			Engine.RunFrames(1);
			Assert.True(scene.activeInHierarchy);
			Assert.Single(s.Controller.ActiveAugmentations);
			// Showing a trigger also tells the page, through a JSMessage script that carries the
			// target name.
			Assert.Contains(PageScripts(), js => js.StartsWith("JSMessage('unityTriggerEnabled'") && js.Contains("t8-target-801"));

			// Losing and then seeing the same target hides and reshows the scene without a new
			// cloud result.
			ARCamera.Lose("t8-target-801");
			Engine.RunFrames(1);
			Assert.False(scene.activeInHierarchy);

			ARCamera.See("t8-target-801");
			Engine.RunFrames(1);
			Assert.True(scene.activeInHierarchy);

			// A permanent augmentation stays shown once a cloud result enables it.
			GameObject permanent = new GameObject("t8-permanent");
			// The true argument marks the augmentation as permanent, so losing tracking does not
			// hide it.
			s.Cloud.AddNewAugmentation("t8-permanent-801", true, new Vector2(1, 1), permanent);
			ARCamera.Cloud("t8-permanent-801", "{}");
			Engine.RunFrames(1);
			Assert.True(permanent.activeInHierarchy);
			// DisableTracker is called directly, with a search result for the name, and still
			// hides the object although it is permanent.
			s.Cloud.DisableTracker(new TargetFinder.TargetSearchResult("t8-permanent-801", "{}"));
			Assert.False(permanent.activeInHierarchy);
		}

		[Fact]
		public void CylinderContentShowsOnlyWhileTrackedAndEnabledByThePage()
		{
			ArScene s = BuildScene();
			Engine.RunFrames(1);
			GameObject content = SpawnCylinderContent(s);

			ARCamera.See("default");
			Engine.RunFrames(1);
			// Hidden states are checked with activeSelf, because the content object itself is
			// switched off. Shown states use activeInHierarchy, which also needs every parent to
			// be active.
			Assert.False(content.activeSelf);

			// Seeing the target is not enough: the content shows only after the page's
			// OnEnableAugmentation as well.
			Page("OnEnableAugmentation");
			Engine.RunFrames(1);
			Assert.True(content.activeInHierarchy);

			ARCamera.Lose("default");
			Engine.RunFrames(1);
			Assert.False(content.activeSelf);

			ARCamera.See("default");
			Engine.RunFrames(1);
			Assert.True(content.activeInHierarchy);

			// The page's disable hides the content even though the target is still tracked.
			Page("OnDisableAugmentation");
			Engine.RunFrames(1);
			Assert.False(content.activeSelf);
		}

		[Fact]
		public void CylinderContentStaysShownWhileTheCloudReaderIsOpen()
		{
			// The cloud reader's message enables the cylinder content as well (one handler for both).
			ArScene s = BuildScene();
			Engine.RunFrames(1);
			GameObject content = SpawnCylinderContent(s);

			Page("OnEnableCloudAugmentation", "{\"x\":360,\"y\":640}");
			ARCamera.See("default");
			// Two frames let both the page message and the tracking change take effect before the
			// check.
			Engine.RunFrames(2);

			Assert.True(content.activeInHierarchy);
		}

		[Fact]
		public void GeolocationPointsArePlacedFromTheirCoordinatesAndShownWithinTheirRadius()
		{
			// Both prefabs start inactive, so any shown object comes from the geolocation manager
			// and not from the prefab itself.
			GameObject nearPrefab = Prefab("t8-near-prefab");
			GameObject farPrefab = Prefab("t8-far-prefab");
			ArScene s = BuildScene(c =>
			{
				// 100 m north and 760 m east of the first fix, each shown within 150 m.
				c.Runtime.GeolocationTargets.Add(new GeolocationAugmentationReal { triggerName = "t8-near", latitude = 47.0009f, longitude = 8.0f, radius = 150f, augmentation = nearPrefab });
				c.Runtime.GeolocationTargets.Add(new GeolocationAugmentationReal { triggerName = "t8-far", latitude = 47.0f, longitude = 8.01f, radius = 150f, augmentation = farPrefab });
			});
			// First fix at latitude 47.0 and longitude 8.0. Near lies 0.0009 degrees of latitude
			// north, about 100 m, which is inside its 150 m radius. Far lies 0.01 degrees of
			// longitude east, about 111 km × cos 47° × 0.01 ≈ 760 m, which is outside its radius.
			Engine.SetLocation(47.0f, 8.0f, 400f);
			// Heading 0 faces north, so north maps to +z and east to +x. That places near at z ≈
			// 100 and x ≈ 0.
			Engine.SetHeading(0f);
			Engine.RunFrames(1);
			// Geolocation is enabled only after the fix and a frame, so the points are placed from
			// that fix.
			s.Controller.EnableGeolocationRecognition();
			Engine.RunFrames(1);

			GameObject near = GeoObject(s, "t8-near");
			GameObject far = GeoObject(s, "t8-far");
			Assert.True(near.activeInHierarchy);
			Assert.False(far.activeInHierarchy);
			Assert.InRange(near.transform.position.z, 99f, 101f);
			Assert.InRange(near.transform.position.x, -1f, 1f);
			// with the points of interest on, a point in front of the camera gets its label
			s.Controller.EnableGeolocationPOI();
			Engine.RunFrames(1);
			// The POI label for t8-far is drawn although its object is hidden, so labels do not
			// depend on the show radius.
			Assert.Contains(Engine.GUIButtons, label => label.StartsWith("t8-far_"));

			// The device walks 700 m east and turns east: the compass camera's top follows it.
			Engine.SetLocation(47.0f, 8.0092f, 400f);
			Engine.SetHeading(90f);
			Engine.RunFrames(2);
			Assert.False(near.activeInHierarchy);
			Assert.True(far.activeInHierarchy);
			Assert.InRange(far.transform.position.x, 55f, 65f);
			// With heading 90 the geolocation camera's up vector points along world +x.
			Assert.InRange((s.Geo.targetCamera.transform.rotation * Vector3.up).x, 0.99f, 1.01f);
		}

		[Fact]
		public void BeaconModeOnAndOffSwitchesTheBeaconCamera()
		{
			ArScene s = BuildScene();
			Engine.RunFrames(1);
			// The beacon camera is off until beacon recognition is enabled.
			Assert.False(s.BeaconCamera.activeSelf);

			s.Controller.EnableBeaconRecognition();
			Engine.RunFrames(1);
			Assert.True(s.BeaconCamera.activeSelf);

			s.Controller.DisableBeaconRecognition();
			Engine.RunFrames(1);
			Assert.False(s.BeaconCamera.activeSelf);
		}

		[Fact]
		public void OnlyOneModeRunsAtATimeAndThePageSwitchesCloudRecognition()
		{
			ArScene s = BuildScene();
			Engine.RunFrames(1);

			s.Controller.EnableBeaconRecognition();
			// With singleAugmentationOnly left at its default, enabling geolocation switches
			// beacon mode and its camera off.
			s.Controller.EnableGeolocationRecognition();
			Assert.True(s.Geo.IsEnabled);
			Assert.False(s.Beacon.IsEnabled);
			Assert.False(s.BeaconCamera.activeSelf);

			Page("OnEnableCloudAugmentation", "{\"x\":360,\"y\":640}");
			Assert.True(s.Cloud.IsEnabled);
			// The page's cloud enable also turns on Vuforia's CloudRecoBehaviour, and it turns off
			// geolocation.
			Assert.True(s.Reco.CloudRecoEnabled);
			Assert.False(s.Geo.IsEnabled);

			Page("OnDisableCloudAugmentation");
			Assert.False(s.Cloud.IsEnabled);
			Assert.False(s.Reco.CloudRecoEnabled);

			Page("OnEnableCloudAugmentation", "{\"x\":360,\"y\":640}");
			Assert.True(s.Reco.CloudRecoEnabled);
			// OnDisableAugmentation stops every mode and cloud recognition together.
			Page("OnDisableAugmentation");
			Assert.False(s.Cloud.IsEnabled || s.Geo.IsEnabled || s.Beacon.IsEnabled);
			Assert.False(s.Reco.CloudRecoEnabled);

			// Without singleAugmentationOnly the modes run side by side.
			s.Controller.singleAugmentationOnly = false;
			s.Controller.EnableGeolocationRecognition();
			s.Controller.EnableBeaconRecognition();
			Assert.True(s.Geo.IsEnabled && s.Beacon.IsEnabled);
		}

		[Fact]
		public void DisablingTheCameraDisconnectsTheTrackersAndEnablingReconnectsThem()
		{
			ArScene s = BuildScene();
			Engine.RunFrames(1);
			GameObject content = SpawnCylinderContent(s);
			Page("OnEnableAugmentation");

			// With the AR camera disabled, seeing the target does not show the content, even after
			// the page enabled augmentation.
			s.Controller.DisableARCamera();
			ARCamera.See("default");
			Engine.RunFrames(1);
			Assert.False(content.activeSelf);

			s.Controller.EnableARCamera();
			// After the camera is reconnected, the target is lost and seen again so the handlers
			// get a new tracking change.
			ARCamera.Lose("default");
			ARCamera.See("default");
			Engine.RunFrames(1);
			Assert.True(content.activeInHierarchy);

			// A second handler on the same target is told of its tracking at once.
			AlbetiaVuforiaObjectHandler second = s.Cylinder.gameObject.AddComponent<AlbetiaVuforiaObjectHandler>();
			// The frame lets the new handler start before the tracking changes are sent.
			Engine.RunFrames(1);
			ARCamera.Lose("default");
			ARCamera.See("default");
			Assert.True(second.isTracking);
		}

		[Fact]
		public void EveryTapResetsTheFocusMode()
		{
			BuildScene();
			Engine.RunFrames(1);
			Page("OnEnableCloudAugmentation", "{\"x\":360,\"y\":640}");

			for (int i = 0; i < 2; i++)
			{
				// The focus mode is set back to normal before each of the two taps, so the loop
				// shows that every tap resets the mode, not only the first.
				CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_NORMAL);
				Page("OnTap", "{\"touchX\":100,\"touchY\":200}");
				Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, CameraDevice.Instance.CurrentFocusMode);
			}
		}

		[Fact]
		public void ThePageTogglesTheTorchAndTurningTheCameraOffPutsItOut()
		{
			BuildScene();
			Engine.RunFrames(1);

			Page("OnToggleCameraFlash");
			Assert.True(CameraDevice.Instance.FlashTorchOn);
			Page("OnToggleCameraFlash");
			Assert.False(CameraDevice.Instance.FlashTorchOn);

			Page("OnToggleCameraFlash");
			// OnDisableCloudAugmentation turns the torch off, and the next toggle turns it back on
			// from that state.
			Page("OnDisableCloudAugmentation");
			Assert.False(CameraDevice.Instance.FlashTorchOn);
			Page("OnToggleCameraFlash");
			Assert.True(CameraDevice.Instance.FlashTorchOn);
		}

		[Fact]
		public void VuforiaInitErrorsReachTheNotificationPanel()
		{
			ArScene s = BuildScene();
			Engine.RunFrames(1);

			// INIT_SUCCESS is passed to the same report call and leaves the notification content
			// hidden.
			ARCamera.ReportInitError(VuforiaUnity.InitError.INIT_SUCCESS);
			Assert.False(s.Notification.parent.activeSelf);

			ARCamera.ReportInitError(VuforiaUnity.InitError.INIT_LICENSE_ERROR_INVALID_KEY);
			Assert.True(s.Notification.parent.activeSelf);
			Assert.Equal("Error - Cloud", s.Notification.messageType.text);
			// The notification message carries the name of the init error.
			Assert.Contains("INIT_LICENSE_ERROR_INVALID_KEY", s.Notification.message.text);
		}

		[Fact]
		public void ModuleSetupCreatesValidatesLinksAndDeletesItsObjects()
		{
			CloudSetupData cloud = AlbetiaSetupHelper.GetCloudSetupData();
			BeaconSetupData beacon = AlbetiaSetupHelper.GetBeaconSetupData();
			GeolocationSetupData geo = AlbetiaSetupHelper.GetGeolocationSetupData();
			// None of the three modules is valid before its Setup runs.
			Assert.False(cloud.IsValid() || beacon.IsValid() || geo.IsValid());

			cloud.Setup();
			beacon.Setup();
			geo.Setup();

			Assert.True(cloud.IsValid() && beacon.IsValid() && geo.IsValid());
			AlbetiaAugmentationController controller = cloud.Controller;
			// The three Setup calls share one controller; none of them creates a second one.
			Assert.Single(Object.FindObjectsOfType<AlbetiaAugmentationController>());
			Assert.Same(cloud.TargetManager, controller.cloudAugmentation);
			Assert.Same(cloud.TargetManager, cloud.Handler.manager);
			Assert.Same(cloud.AugBehaviour, cloud.TargetManager.arBehave);
			Assert.Same(beacon.Manager, controller.beaconAugmentation);
			Assert.Same(beacon.BeaconCamera.GetComponent<BeaconCamera>(), beacon.Manager.cam);
			Assert.Same(beacon.BeaconCamera.transform, beacon.Manager.targetPosition.parent);
			Assert.Same(geo.Manager, controller.geolocationAugmentation);
			Assert.Same(geo.Location, geo.Manager.location);
			Assert.Same(geo.GeoCamera, geo.Manager.targetCamera);

			// The linked modules run.
			Engine.RunFrames(1);
			controller.EnableBeaconRecognition();
			Assert.True(beacon.BeaconCamera.gameObject.activeSelf);
			controller.EnableCloudRecognition();
			Assert.True(cloud.TargetManager.IsEnabled);
			// Enabling cloud recognition through the controller switches the beacon camera off,
			// because only one mode runs at a time.
			Assert.False(beacon.BeaconCamera.gameObject.activeSelf);

			// Deleting one module leaves the controller to the others; the last one takes it along.
			beacon.Delete();
			Assert.False(beacon.IsValid());
			Assert.Empty(Object.FindObjectsOfType<AlbetiaBeaconManager>());
			Assert.Empty(Object.FindObjectsOfType<BeaconCamera>());
			// Unity's overloaded == is used because a destroyed UnityEngine.Object compares equal
			// to null while its C# reference remains. Assert.NotNull and Assert.Null would test
			// only the reference.
			Assert.True(controller != null);
			Assert.Null(controller.beaconAugmentation);

			cloud.Delete();
			geo.Delete();
			// Deleting the last two modules also destroys the controller they shared.
			Assert.True(controller == null);
			Assert.Empty(Object.FindObjectsOfType<VuforiaBehaviour>());
			Assert.Empty(Object.FindObjectsOfType<MoveWithCompass>());
			Assert.Equal(0, AlbetiaSetupHelper.ValidModuleCount());
		}

		// ---- the scene ----

		private sealed class ArScene
		{
			public AlbetiaAugmentationController Controller;
			public AlbetiaImageTargetManager Cloud;
			public CloudRecoBehaviour Reco;
			public CylinderTargetBehaviour Cylinder;
			public AlbetiaGeolocationManager Geo;
			public AlbetiaBeaconManager Beacon;
			/// <summary>
			/// Kept as a GameObject because beacon mode is checked through this object's
			/// activeSelf.
			/// </summary>
			public GameObject BeaconCamera;
			public AlbetiaGenericNotificationListener Notification;
		}

		/// <summary>
		/// The AR scene's objects with their inspector fields set, activated together as a scene
		/// load does (Awake sees the fields; the AR camera wakes first).
		/// </summary>
		private static ArScene BuildScene(System.Action<AlbetiaAugmentationController> inspector = null)
		{
			ArScene s = new ArScene();
			List<GameObject> scene = new List<GameObject>();

			// ARCamera is created first, so it is the first object activated in the loop at the
			// end.
			GameObject arCamera = Inactive("ARCamera", scene);
			arCamera.AddComponent<Camera>();
			VuforiaBehaviour vuforia = arCamera.AddComponent<VuforiaBehaviour>();

			GameObject cloud = Inactive("AlbetiaCloudAugmentation", scene);
			s.Cloud = cloud.AddComponent<AlbetiaImageTargetManager>();
			// The cloud manager is linked to the VuforiaBehaviour on the AR camera.
			s.Cloud.arBehave = vuforia;

			GameObject reco = Inactive("AlbetiaCloudRecognition", scene);
			s.Reco = reco.AddComponent<CloudRecoBehaviour>();
			reco.AddComponent<AlbetiaVuforiaCloudHandler>().manager = s.Cloud;

			GameObject cylinder = Inactive("CylinderTarget", scene);
			s.Cylinder = cylinder.AddComponent<CylinderTargetBehaviour>();
			// The trackable and tracker are both named "default", the name the tests pass to
			// ARCamera.See and Lose.
			s.Cylinder.TrackableName = "default";
			cylinder.AddComponent<CylinderMarkerTracker>().trackerName = "default";
			cylinder.AddComponent<AlbetiaVuforiaObjectHandler>();

			GameObject geoCamera = Inactive("AlbetiaGeolocationCamera", scene);
			GameObject geo = Inactive("AlbetiaGeolocationAugmentation", scene);
			s.Geo = geo.AddComponent<AlbetiaGeolocationManager>();
			s.Geo.location = geo.AddComponent<GeoLocation>();
			s.Geo.targetCamera = geoCamera.AddComponent<Camera>();
			geoCamera.AddComponent<MoveWithCompass>();

			s.BeaconCamera = Inactive("AlbetiaBeaconCamera", scene);
			s.BeaconCamera.AddComponent<Camera>();
			// The view target is not put in the scene list. It becomes active in the hierarchy
			// when the beacon camera is activated.
			GameObject viewTarget = new GameObject("ViewTarget");
			viewTarget.transform.SetParent(s.BeaconCamera.transform);
			GameObject beacon = Inactive("AlbetiaBeaconAugmentation", scene);
			s.Beacon = beacon.AddComponent<AlbetiaBeaconManager>();
			s.Beacon.cam = s.BeaconCamera.AddComponent<BeaconCamera>();
			s.Beacon.targetPosition = viewTarget.transform;

			GameObject controller = Inactive("AlbetiaAugmentationController", scene);
			s.Controller = controller.AddComponent<AlbetiaAugmentationController>();
			s.Controller.cloudAugmentation = s.Cloud;
			s.Controller.geolocationAugmentation = s.Geo;
			s.Controller.beaconAugmentation = s.Beacon;
			// The inspector callback runs while the controller is still inactive, so fields it
			// sets, such as GeolocationTargets, are in place when the scene is activated.
			if (inspector != null)
			{
				inspector(s.Controller);
			}

			Inactive("AlbetiaVuforiaErrors", scene).AddComponent<AlbetiaVuforiaErrorHandler>();
			s.Notification = NotificationPanel(scene);

			// Objects are activated in the order they were created.
			foreach (GameObject go in scene)
			{
				go.SetActive(true);
			}
			return s;
		}

		private static AlbetiaGenericNotificationListener NotificationPanel(List<GameObject> scene)
		{
			GameObject panel = Inactive("Notification", scene);
			GameObject content = new GameObject("Content");
			content.transform.SetParent(panel.transform);
			// The content starts inactive, so parent.activeSelf stays false until an error is
			// shown.
			content.SetActive(false);

			AlbetiaGenericNotificationListener listener = panel.AddComponent<AlbetiaGenericNotificationListener>();
			listener.parent = content;
			listener.messageType = content.AddComponent<Text>();
			// The message Text is on its own root object outside the panel; the tests read only
			// its text.
			listener.message = new GameObject("Message").AddComponent<Text>();
			return listener;
		}

		/// <summary>An asset the inspector points at: not shown in the scene.</summary>
		private static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			// Inactive, so it is never shown as a scene object.
			go.SetActive(false);
			return go;
		}

		/// <summary>The cylinder trigger's content as the marker module spawns it; returns what shows.</summary>
		private static GameObject SpawnCylinderContent(ArScene s)
		{
			// SpawnVisual places the header under the cylinder target's transform. The content is
			// the header's Parent object.
			GameObject header = new CylinderMarker().SpawnVisual();
			Assert.Same(s.Cylinder.transform, header.transform.parent);
			return header.GetComponent<TriggerHeader>().Parent;
		}

		private static GameObject GeoObject(ArScene s, string name)
		{
			// Searches by the augmentation's Name, which is the triggerName given in the inspector
			// callback.
			foreach (AlbetiaAugmentation aug in s.Geo.Augmentations)
			{
				if (aug.Name == name)
				{
					return aug.Augmentation;
				}
			}
			// Fails the test with the missing name; the return exists only so the method compiles.
			Assert.True(false, "no geolocation augmentation " + name);
			return null;
		}

		/// <summary>The page navigates to an albetia:// link with the action and its parameters.</summary>
		private static void Page(string action, string parameters = "{}")
		{
			Assert.NotNull(HTMLTemplate.Instance);
			// The parameters go into the link without URL encoding. The test fails if Navigate
			// returns null.
			Assert.NotNull(UniWebViewStandIn.Navigate("albetia://x?action=" + action + "&params=" + parameters));
		}

		private static List<string> PageScripts()
		{
			List<string> scripts = new List<string>();
			// Collects the scripts evaluated by every live web view, in view order.
			foreach (UniWebView view in UniWebViewStandIn.Live)
			{
				scripts.AddRange(view.EvaluatedScripts);
			}
			return scripts;
		}
	}
}

/*
 * Drives the app's start through the host engine: the launcher scene lists projects per server and
 * writes autobuild.json, and scene 1 reads that file or its bundled project data. The adapters
 * then report the fetch through their callbacks. Each test starts in-process CMS servers over
 * sample or temporary content folders and records them in servers and folders, which Dispose stops
 * and deletes after the base cleanup. The helpers look up the engine's live objects by type, so
 * each assertion sees whatever scene is loaded at that moment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Albetia.Tests
{
	/// <summary>
	/// The start as the host runs it: the launcher scene, scene 1's settings and version, the
	/// adapters' fetch lifecycle and the caches loaded at the next start. Scenes come from the
	/// host's own builders; the CMS stand-in runs in-process on a free loopback port.
	/// </summary>
	public class StartTests : StandInTest
	{
		/// <summary>
		/// Every server Serve starts, kept so Dispose can stop it.
		/// </summary>
		readonly List<CmsServer.Server> servers = new List<CmsServer.Server>();
		/// <summary>
		/// Temporary content roots made by Content, deleted recursively by Dispose.
		/// </summary>
		readonly List<string> folders = new List<string>();

		[Fact]
		public void LauncherListsProjectsPerServerAndLaunchesTheChosenOneIntoScene1()
		{
			// The first server gets the sample content and the second a one-project list, so
			// switching servers visibly changes the project dropdown.
			string first = Serve(SampleContent());
			string second = Serve(Content("api/Application.json", "[{\"Title\":\"Second\",\"ID\":7}]"));
			Scenes.Register(new List<string> { first, second }, "html", first);
			Engine.LoadScene(0);
			ApplicationView view = UnityEngine.Object.FindObjectOfType<ApplicationView>();

			// The loading canvas hides once the project lists have been fetched, so the dropdowns
			// are filled before they are read.
			RunUntil(() => !view.loadingCanvas.activeSelf);
			Assert.Equal(new[] { first, second }, Texts(view.serverList));
			Assert.Equal(new[] { "Albetia Sample" }, Texts(view.projectList));
			Assert.True(view.launchButton.gameObject.activeSelf);

			// Selecting the second server refills the project list from that server's own
			// api/Application.json.
			view.serverList.value = 1;
			Assert.Equal(new[] { "Second" }, Texts(view.projectList));
			// The no-template toggle is carried into autobuild.json as ForceNoTemplate and into
			// the html adapter's forceHideTemplate.
			view.noTemplate.isOn = true;
			view.launchButton.onClick.Invoke();
			// Only scene 1 holds the html adapter, so its appearance shows the launch replaced the
			// launcher scene.
			RunUntil(() => UnityEngine.Object.FindObjectOfType<HTMLTemplateAdapter>() != null);

			// The launcher writes every value as a string, the project ID "7" included, the same
			// shape WriteAutobuild produces.
			JObject written = JObject.Parse(File.ReadAllText(Path.Combine(DataPath, "autobuild.json")));
			Assert.Equal("7", (string)written["ProjectID"]);
			Assert.Equal(second, (string)written["BaseApiUrl"]);
			Assert.Equal("true", (string)written["ForceNoTemplate"]);
			Assert.Null(UnityEngine.Object.FindObjectOfType<ApplicationView>());
			Assert.True(CMSApplication.Instance.autobuild);
			Assert.Equal(7, CMSApplication.Instance.projectID);
			Assert.Equal(second, CMSApplication.Instance.baseApiURL);
			Assert.True(UnityEngine.Object.FindObjectOfType<HTMLTemplateAdapter>().forceHideTemplate);
		}

		[Fact]
		public void LauncherMarksAServerWithUnparsableProjectsAndWillNotLaunchIt()
		{
			string first = Serve(SampleContent());
			// A body that is not JSON makes the second server's project list unparsable.
			string second = Serve(Content("api/Application.json", "<html>Service Unavailable</html>"));
			Scenes.Register(new List<string> { first, second }, "html", first);
			Engine.LoadScene(0);
			ApplicationView view = UnityEngine.Object.FindObjectOfType<ApplicationView>();
			RunUntil(() => !view.loadingCanvas.activeSelf);

			view.serverList.value = 1;
			view.launchButton.onClick.Invoke();
			// Two frames give the click time to be handled before the refusal is checked.
			Engine.RunFrames(2);

			Assert.Equal(new[] { "ERROR LOADING" }, Texts(view.projectList));
			// The absent autobuild.json and the surviving launcher both show the launch was
			// refused.
			Assert.False(File.Exists(Path.Combine(DataPath, "autobuild.json")));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<ApplicationView>());
		}

		[Fact]
		public void Scene1ReadsProjectDataWithoutAutobuildAndItsVersionFollowsTheLoadedUrl()
		{
			// Resources.Load reads Resources/ beside the running assembly; the build copies
			// src/Resources there.
			string projectData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "ProjectData.json");
			JObject expected = JObject.Parse(File.ReadAllText(projectData));
			// An empty server list and no autobuild.json, so scene 1 falls back to the bundled
			// ProjectData.json.
			Scenes.Register(new List<string>(), "scene", null);

			Engine.LoadScene(1);

			Assert.False(CMSApplication.Instance.autobuild);
			Assert.Equal((int)expected["ProjectID"], CMSApplication.Instance.projectID);
			Assert.Equal((string)expected["BaseApiUrl"], CMSApplication.Instance.baseApiURL);
			Assert.Equal("Release.0.2.5", CMSApplication.Instance.albetiaVersion);

			// Loading scene 1 again after writing autobuild.json switches it to autobuild, and the
			// version prefix follows the new base URL.
			WriteAutobuild(3, "http://dev.albetia.test");
			Engine.LoadScene(1);

			Assert.True(CMSApplication.Instance.autobuild);
			Assert.Equal("Development.0.2.5", CMSApplication.Instance.albetiaVersion);
			// The reporter's label keeps a trailing space after the version.
			Assert.Equal("Albetia Version Development.0.2.5 ", UnityEngine.Object.FindObjectOfType<VersionReporter>().GetComponent<Text>().text);
		}

		[Fact]
		public void SceneLoaderAdapterBeginsSceneAssemblyOnceTheApplicationIsFetched()
		{
			// Scene 1 is loaded directly with the file already written, skipping the launcher.
			WriteAutobuild(1, Serve(SampleContent()));
			LoadARScene("scene");
			CMSApplication app = UnityEngine.Object.FindObjectOfType<CMSApplication>();

			// The scene manager asks api/ActiveTriggers/1 and tells the page of each scene it lists.
			RunUntil(() => ScriptsToPage("unitySceneAdded") == 2);
			// Exactly one application record is held after the fetch.
			Assert.Single(app.ApplicationData.GetStreamObjects(APIEndpointType.Application));
		}

		[Fact]
		public void DefaultAdapterRaisesPreFetchLoadingPostFetchAndRestartOnASecondStart()
		{
			WriteAutobuild(1, Serve(SampleContent()));
			LoadARScene("default");
			List<string> log = Record(UnityEngine.Object.FindObjectOfType<DefaultAlbetiaAdapter>());
			CMSApplication app = UnityEngine.Object.FindObjectOfType<CMSApplication>();

			// Waits for the first post-fetch; every entry before it belongs to the first start's
			// lifecycle.
			RunUntil(() => log.Contains("post"));
			AssertLifecycle(log, "pre");

			// Clearing the log separates the second start, which must open with restart instead of
			// pre.
			log.Clear();
			app.StartApplication();
			RunUntil(() => log.Contains("post"));
			AssertLifecycle(log, "restart");
		}

		[Fact]
		public void SavedApplicationCacheIsLoadedAtTheNextStart()
		{
			// A content folder whose only record is api/Application/1.json with HomePage "saved/".
			string content = Content("api/Application/1.json", "[{\"HomePage\":\"saved/\"}]");
			WriteAutobuild(1, Serve(content));
			LoadARScene("default");
			RunUntil(() => HomePage() == "saved/");
			// The cache is written at once, before the content on the server changes.
			CMSApplication.Instance.SaveImmediately();

			// The server still serves this folder, so a fresh fetch would now return "changed/";
			// only the cache can yield "saved/".
			File.WriteAllText(Path.Combine(content, "api", "Application", "1.json"), "[{\"HomePage\":\"changed/\"}]");
			Engine.LoadScene(1);
			// HomePage stays null until a record arrives, whether from the cache or the fetch.
			RunUntil(() => HomePage() != null);

			Assert.True(CMSApplication.Instance.performCaching);
			Assert.Equal("saved/", HomePage());
		}

		[Fact]
		public void RetryLoadsScene1AgainAndWithTheServerNowUpThePageIsShown()
		{
			// A port with nothing listening yet, written into autobuild.json so the first start
			// fails to connect.
			int port = FreePort();
			WriteAutobuild(1, "http://127.0.0.1:" + port);
			LoadARScene("html");
			AlbetiaGenericNotificationListener notification = UnityEngine.Object.FindObjectOfType<AlbetiaGenericNotificationListener>();
			RunUntil(() => notification.retry.gameObject.activeInHierarchy);
			Assert.Equal("Error - Connection", notification.messageType.text);
			Assert.Contains("check your internet connection", notification.message.text);

			// A server started now on that same port makes the address already in autobuild.json
			// reachable.
			Serve(SampleContent(), port);
			notification.retry.onClick.Invoke();
			RunUntil(() => UniWebViewStandIn.Live.Count > 0 && UniWebViewStandIn.Live[0].Url != null);
			// The page reports that its content finished loading, as the template does through an
			// albetia link.
			UniWebView page = UniWebViewStandIn.Navigate("albetia://x?action=OnUIContentFinishedLoading&params={}");

			Assert.True(page.IsShown);
			Assert.Equal(1, ScriptsToPage("unityDeviceInfo"));
			// Retry reloaded scene 1, so the listener is looked up again instead of reusing the
			// earlier reference.
			Assert.False(UnityEngine.Object.FindObjectOfType<AlbetiaGenericNotificationListener>().parent.activeSelf);
		}

		// The hooks in the order they came: pre or restart first, loading percentages that never
		// fall and end at 100, then post once.
		private static void AssertLifecycle(List<string> log, string opening)
		{
			Assert.Equal(opening, log[0]);
			Assert.Equal("post", log[log.Count - 1]);
			Assert.Equal("100", log[log.Count - 2]);
			Assert.Single(log.FindAll(entry => entry == "pre" || entry == "restart"));
			Assert.Single(log.FindAll(entry => entry == "post"));

			// last starts at 0, so each percentage must lie between the previous one and 100; for
			// pre, 25, 50, 100, post the loop accepts 25, 50 and 100 in turn, while pre, 50, 25,
			// 100, post fails at 25.
			float last = 0;

			// Skips the opening hook and the final post, so only percentages are parsed.
			for (int i = 1; i < log.Count - 1; i++)
			{
				float percent = float.Parse(log[i], System.Globalization.CultureInfo.InvariantCulture);
				Assert.InRange(percent, last, 100);
				last = percent;
			}
		}

		private static List<string> Record(DefaultAlbetiaAdapter adapter)
		{
			List<string> log = new List<string>();
			adapter.onPreFetchCallback.AddListener(() => log.Add("pre"));
			adapter.onRestartCallback.AddListener(() => log.Add("restart"));
			adapter.onPostFetchCallback.AddListener(() => log.Add("post"));
			// Percentages are written in the invariant culture so AssertLifecycle's float.Parse
			// reads them back the same way on any machine.
			adapter.onLoadingCallback.AddListener(percent => log.Add(percent.ToString(System.Globalization.CultureInfo.InvariantCulture)));
			return log;
		}

		// The home page of the application record the scene's CMSApplication holds, or null.
		private static string HomePage()
		{
			CMSApplication app = UnityEngine.Object.FindObjectOfType<CMSApplication>();
			List<StreamObject> records = app.ApplicationData.GetStreamObjects(APIEndpointType.Application);
			// The last record is cast to AlbetiaApplication; an empty list gives null, which
			// callers use as not loaded yet.
			return records.Count > 0 ? ((AlbetiaApplication)records[records.Count - 1]).HomePage : null;
		}

		private static int ScriptsToPage(string message)
		{
			int count = 0;

			foreach (UniWebView view in UniWebViewStandIn.Live)
			{
				// Counts the message only as a quoted argument, so
				// JSMessage('unitySceneAdded',...) matches, summed over every live web view.
				count += view.EvaluatedScripts.FindAll(script => script.Contains("'" + message + "'")).Count;
			}

			return count;
		}

		private static string[] Texts(Dropdown dropdown)
		{
			// The option labels in dropdown order.
			return dropdown.options.ConvertAll(option => option.text).ToArray();
		}

		private void LoadARScene(string adapter)
		{
			// No servers are registered and scene 1 is loaded directly with the named adapter,
			// skipping the launcher.
			Scenes.Register(new List<string>(), adapter, null);
			Engine.LoadScene(1);
		}

		private void WriteAutobuild(int projectID, string baseApiUrl)
		{
			// ProjectID is stored as a string, as the launcher writes it.
			JObject json = new JObject { { "ProjectID", projectID.ToString() }, { "BaseApiUrl", baseApiUrl } };
			File.WriteAllText(Path.Combine(DataPath, "autobuild.json"), json.ToString());
		}

		// Starts a CMS stand-in on the folder; its base URL without the trailing slash.
		private string Serve(string contentRoot, int port = 0)
		{
			// A nonzero port lets a test serve an address it wrote earlier.
			CmsServer.Server server = new CmsServer.Server(contentRoot, port);
			server.Start();
			servers.Add(server);
			// The trimmed URL lets callers append paths and compare it with what the launcher
			// lists.
			return server.BaseUrl.TrimEnd('/');
		}

		// A temp content folder holding one file with the given text.
		private string Content(string path, string text)
		{
			// A new GUID per call keeps each test's content apart.
			string root = Path.Combine(Path.GetTempPath(), "albetia-content-" + Guid.NewGuid().ToString("N"));
			string file = Path.Combine(root, path);
			folders.Add(root);
			// The path may name folders, such as api/Application/1.json, so they are created
			// first.
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, text);
			return root;
		}

		// stubs/CmsServer/content of the repository that holds the test assembly.
		private static string SampleContent()
		{
			DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);

			// Walks up from the assembly folder to the one holding Albetia.sln, so the tests must
			// run from a build inside the repository.
			while (!File.Exists(Path.Combine(dir.FullName, "Albetia.sln")))
			{
				dir = dir.Parent;
			}

			return Path.Combine(dir.FullName, "stubs", "CmsServer", "content");
		}

		public override void Dispose()
		{
			// Servers are stopped before the folders they serve are deleted.
			base.Dispose();

			foreach (CmsServer.Server server in servers)
			{
				server.Stop();
			}

			foreach (string folder in folders)
			{
				Directory.Delete(folder, true);
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.StandIn;
using Xunit;

namespace Albetia.Tests
{
	/// <summary>
	/// The small scene-placed components of scene 1 (splash, frame rate, version label, loading
	/// animation) and the analytics counter.
	/// </summary>
	public class ComponentTests : StandInTest
	{
		// A 1x1 PNG; the atlas is art, so any decodable image stands for a frame.
		const string PixelPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

		/// <summary>
		/// Every atlas folder AddAnimator creates, deleted recursively after base clean-up.
		/// </summary>
		readonly List<string> atlasFolders = new List<string>();

		[Fact]
		public void SplashShowsTextureOnItsRawImage()
		{
			GameObject splash = new GameObject("Splash");
			RawImage raw = splash.AddComponent<RawImage>();
			splash.AddComponent<AlbetiaSplashScreen>();
			Texture2D texture = new Texture2D(4, 4);

			// The splash component added above is the one Instance returns.
			AlbetiaSplashScreen.Instance.SetSplash(texture);

			Assert.Same(texture, raw.texture);
		}

		[Fact]
		public void FrameRateLimiterSetsTargetFrameRateAtStart()
		{
			FrameRateLimiter limiter = new GameObject("FrameRate").AddComponent<FrameRateLimiter>();
			limiter.framerate = 30;

			// One frame runs the limiter's Start, which sets the rate.
			Engine.RunFrames(1);

			Assert.Equal(30, Application.targetFrameRate);
		}

		[Fact]
		public void VersionReporterWritesApplicationVersionIntoItsText()
		{
			CMSApplication app = new GameObject("CMSApplication").AddComponent<CMSApplication>();
			GameObject label = new GameObject("Version");
			Text text = label.AddComponent<Text>();

			label.AddComponent<VersionReporter>();

			// The label reads the version of the one CMSApplication; the Single check shows
			// VersionReporter did not add a second.
			Assert.EndsWith(".0.2.5", app.albetiaVersion);
			Assert.Equal("Albetia Version " + app.albetiaVersion + " ", text.text);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<CMSApplication>());
		}

		[Fact]
		public void LoadingAnimatorStepsAtItsFpsAndWrapsToItsStartFrame()
		{
			// Three frames f0 to f2, starting at f1. The first frame shows no sprite yet, and
			// after f2 it wraps back to f1, so f0 never appears.
			Image image = AddAnimator(3, 1);

			// 30 FPS at the engine's 60 frames a second: a new sprite every second frame, 1 2 1 2 ...
			Assert.Equal(new[] { null, "f1", "f1", "f2", "f2", "f1", "f1", "f2", "f2", "f1" }, ShownPerFrame(image, 10));
		}

		[Fact]
		public void LoadingAnimatorWithTooFewSpritesForItsStartFrameRaisesNoErrors()
		{
			List<string> errors = new List<string>();
			// Collects only errors and exceptions; the finally removes the handler so it does not
			// outlive the test.
			Application.LogCallback onLog = (condition, stackTrace, type) =>
			{
				if (type == LogType.Exception || type == LogType.Error)
				{
					errors.Add(condition);
				}
			};
			Application.logMessageReceived += onLog;
			try
			{
				// Two sprites with a start frame of 5, beyond both; by the sixth frame f1 is shown
				// and nothing was logged as an error.
				Image tooShort = AddAnimator(2, 5);

				string[] shown = ShownPerFrame(tooShort, 6);

				Assert.Equal("f1", shown[5]);
				Assert.Empty(errors);
			}
			finally
			{
				Application.logMessageReceived -= onLog;
			}
		}

		[Fact]
		public void AnalyticsCountsPerKeyAndJsonReportsThenResets()
		{
			AlbetiaAnalytics analytics = AlbetiaAnalytics.Instance;

			// Increment returns that key's new count.
			Assert.Equal(1, analytics.Increment("t12:a"));
			Assert.Equal(2, analytics.Increment("t12:a"));
			Assert.Equal(1, analytics.Increment("t12:b"));

			// Read twice in a row: the first read holds the counts, the second finds them cleared.
			JObject report = JObject.Parse(AlbetiaAnalytics.Instance.JSON);
			JObject again = JObject.Parse(AlbetiaAnalytics.Instance.JSON);

			Assert.Equal(CMSApplication.Instance.projectID.ToString(), (string)report["ProjectID"]);
			Assert.Equal(2, (int)report["Data"]["EntriesCount"]);
			// Entries keep the order keys were first counted in: t12:a with 2, then t12:b with 1.
			Assert.Equal(2, (int)report["Data"]["Entries"][0]["Value"]);
			Assert.Equal("t12:b", (string)report["Data"]["Entries"][1]["Key"]);
			Assert.Equal(1, (int)report["Data"]["Entries"][1]["Value"]);
			Assert.Equal(0, (int)again["Data"]["EntriesCount"]);
			Assert.Empty((JArray)again["Data"]["Entries"]);
			// After the reset t12:a counts from 1 again.
			Assert.Equal(1, analytics.Increment("t12:a"));
		}

		/// <summary>
		/// A loading image with a LoadingAnimator at 30 FPS over an atlas of <paramref name="frames"/>
		/// PNGs named f0, f1, ... in Resources/&lt;atlas&gt;/ beside the test assembly.
		/// </summary>
		Image AddAnimator(int frames, int startFrame)
		{
			// A new name per call, so atlases from different tests never share a folder.
			string atlas = "t12-atlas-" + Guid.NewGuid().ToString("N");
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", atlas);
			Directory.CreateDirectory(folder);
			atlasFolders.Add(folder);
			for (int i = 0; i < frames; i++)
			{
				File.WriteAllBytes(Path.Combine(folder, "f" + i + ".png"), Convert.FromBase64String(PixelPng));
			}

			GameObject loading = new GameObject("Loading");
			Image image = loading.AddComponent<Image>();
			LoadingAnimator animator = loading.AddComponent<LoadingAnimator>();
			animator.atlasName = atlas;
			animator.FPS = 30;
			animator.startFrame = startFrame;
			return image;
		}

		static string[] ShownPerFrame(Image image, int frames)
		{
			string[] shown = new string[frames];
			for (int i = 0; i < frames; i++)
			{
				Engine.RunFrames(1);
				// Records the shown sprite's name after each frame, or null while none is set.
				shown[i] = image.sprite == null ? null : image.sprite.name;
			}
			return shown;
		}

		public override void Dispose()
		{
			base.Dispose();
			foreach (string folder in atlasFolders)
			{
				Directory.Delete(folder, true);
			}
		}
	}
}

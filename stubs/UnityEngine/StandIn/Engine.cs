// The engine stand-in's own driver (no Unity counterpart): scenes, the frame loop, game time and posted actions.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine.StandIn
{
	public static partial class Engine
	{
		internal const double FixedStep = 1.0 / 60.0;

		internal static double s_Time;
		internal static int s_FrameCount;
		internal static readonly Stopwatch s_RealTime = Stopwatch.StartNew();

		static readonly Dictionary<int, Action> s_Scenes = new Dictionary<int, Action>();
		static readonly object s_PostLock = new object();
		static List<Action> s_Posted = new List<Action>();
		static int s_PendingScene = -1;
		static AsyncOperation s_PendingSceneOperation;
		static bool s_InFrame;
		static string s_PersistentDataPath;

		// Counts the Resets, so work begun before one (an HTTP answer in flight) can be dropped.
		internal static int Generation;

		// The labels of the GUI buttons drawn in the last frame's OnGUI (none is ever clicked).
		public static IList<string> GUIButtons { get { return GUI.s_Buttons.AsReadOnly(); } }

		// The last URL given to Application.OpenURL (null when none).
		public static string LastOpenedURL { get; internal set; }

		// What Application.persistentDataPath returns; the folder is created when read.
		public static string PersistentDataPath
		{
			get
			{
				if (string.IsNullOrEmpty(s_PersistentDataPath))
				{
					s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn");
				}
				try
				{
					Directory.CreateDirectory(s_PersistentDataPath);
				}
				catch (Exception)
				{
				}
				return s_PersistentDataPath;
			}
			set { s_PersistentDataPath = value; }
		}

		public static void RegisterScene(int index, Action build)
		{
			if (build == null)
			{
				throw new ArgumentNullException("build");
			}
			s_Scenes[index] = build;
		}

		internal static bool HasScene(int index)
		{
			return s_Scenes.ContainsKey(index);
		}

		// Destroys every live object, then runs the scene's builder.
		public static void LoadScene(int index)
		{
			Action build;
			if (!s_Scenes.TryGetValue(index, out build))
			{
				throw new ArgumentException("No scene is registered with index " + index + ".");
			}
			Lifecycle.DestroyAll();
			build();
		}

		// Asked by SceneManager: the load happens at the end of the current (or next) frame.
		internal static void RequestSceneLoad(int index, AsyncOperation operation)
		{
			s_PendingScene = index;
			s_PendingSceneOperation = operation;
		}

		public static void RunFrames(int n)
		{
			if (s_InFrame)
			{
				throw new InvalidOperationException("RunFrames cannot be called from inside a frame.");
			}
			for (int i = 0; i < n; i++)
			{
				Frame();
			}
		}

		public static void RunSeconds(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FixedStep - 1e-6);
			RunFrames(Math.Max(0, frames));
		}

		// Thread-safe: the action runs on the main thread at the start of the next frame.
		public static void Post(Action action)
		{
			if (action == null)
			{
				return;
			}
			lock (s_PostLock)
			{
				s_Posted.Add(action);
			}
		}

		// Destroys every live object and clears queues, coroutines, time, the PlayerPrefs cache, the screen size and input.
		public static void Reset()
		{
			Generation++;
			Lifecycle.DestroyAll();
			Lifecycle.s_GameObjects.Clear();
			Lifecycle.s_Behaviours.Clear();
			Lifecycle.ClearPending();
			CoroutineScheduler.Clear();
			lock (s_PostLock)
			{
				s_Posted.Clear();
			}
			s_PendingScene = -1;
			s_PendingSceneOperation = null;
			s_Time = 0;
			s_FrameCount = 0;
			s_RealTime.Reset();
			s_RealTime.Start();
			PlayerPrefs.ClearCache();
			LastOpenedURL = null;
			GUI.s_Buttons.Clear();
			Application.s_TargetFrameRate = -1;
			ResetInput();
		}

		// Sends OnApplicationPause(paused) to every live MonoBehaviour of an active GameObject.
		public static void SetApplicationPaused(bool paused)
		{
			Lifecycle.SendApplicationPause(paused);
		}

		static void Frame()
		{
			s_InFrame = true;
			try
			{
				s_FrameCount++;
				s_Time = s_FrameCount * FixedStep;
				RunPosted();
				Lifecycle.RunStarts();
				Lifecycle.RunMessage("FixedUpdate");
				Lifecycle.RunStarts();
				Lifecycle.RunMessage("Update");
				CoroutineScheduler.ResumeAll();
				Lifecycle.RunMessage("LateUpdate");
				GUI.s_Buttons.Clear();
				Lifecycle.RunMessage("OnGUI");
				Lifecycle.ProcessDestroys();
				RunPendingSceneLoad();
			}
			finally
			{
				s_InFrame = false;
			}
		}

		static void RunPosted()
		{
			List<Action> posted;
			lock (s_PostLock)
			{
				posted = s_Posted;
				s_Posted = new List<Action>();
			}
			foreach (Action action in posted)
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		static void RunPendingSceneLoad()
		{
			if (s_PendingScene < 0)
			{
				return;
			}
			int index = s_PendingScene;
			AsyncOperation operation = s_PendingSceneOperation;
			s_PendingScene = -1;
			s_PendingSceneOperation = null;
			try
			{
				LoadScene(index);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			if (operation != null)
			{
				operation.Complete();
			}
		}
	}
}

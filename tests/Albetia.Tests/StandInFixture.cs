using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Albetia.Tests
{
	/// <summary>
	/// Each test starts from an empty engine with its own persistentDataPath.
	/// </summary>
	public abstract class StandInTest : IDisposable
	{
		protected readonly string DataPath;

		protected StandInTest()
		{
			Engine.Reset();
			DataPath = Path.Combine(Path.GetTempPath(), "albetia-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataPath);
			Engine.PersistentDataPath = DataPath;
		}

		/// <summary>
		/// A scene root, kept inactive in the list until the scene wakes it.
		/// </summary>
		protected static GameObject Inactive(string name, List<GameObject> scene)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			scene.Add(go);
			return go;
		}

		/// <summary>
		/// Runs frames until the condition holds, failing after the given game time.
		/// </summary>
		protected static void RunUntil(Func<bool> condition, float seconds = 10.0f)
		{
			DateTime limit = DateTime.Now.AddSeconds(seconds);

			while (!condition())
			{
				Assert.True(DateTime.Now < limit, "condition not met in time");
				Engine.RunFrames(1);
				System.Threading.Thread.Sleep(1);
			}
		}

		/// <summary>
		/// A loopback port nothing listens on now: a request to it fails at once, and a server can
		/// be started on it later.
		/// </summary>
		protected static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public virtual void Dispose()
		{
			Engine.Reset();
		}
	}
}

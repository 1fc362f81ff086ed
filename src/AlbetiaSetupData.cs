/*
 * Finds, creates, destroys and checks the two scene objects carrying CMSApplication and
 * DefaultAlbetiaAdapter. Setup rebuilds them from scratch: Delete destroys every existing
 * instance, SetupNewProject makes one of each, Refresh caches them and Link reports any that is
 * missing. Refresh and SilentRefresh replace a cached reference only when exactly one instance
 * exists; with none or several, the old value stays. IsValid needs both references, and
 * IsPartialValid needs exactly one.
 */
using UnityEngine;

namespace Albetia
{
	/// <summary>
	/// Tracks the CMSApplication and DefaultAlbetiaAdapter objects. Unlike the other modules, it
	/// has no shared controller to preserve.
	/// </summary>
	public class AlbetiaSetupData : SetupData
	{
		private CMSApplication		application;
		private DefaultAlbetiaAdapter	adapter;

		public AlbetiaSetupData()
		{

		}

		/// <summary>
		/// Deleting first means Refresh should then find exactly one of each, so both caches get
		/// filled.
		/// </summary>
		public void Setup()
		{
			Delete ();
			SetupNewProject ();
			Refresh ();
			Link ();
		}

		public void Refresh()
		{
			var app = GameObject.FindObjectsOfType<CMSApplication> ();
			var adap = GameObject.FindObjectsOfType<DefaultAlbetiaAdapter> ();

			// With zero or duplicate matches the cached field keeps its previous value.
			if (app == null || app.Length == 0)
			{
				Debug.LogWarning ("WARNING::AlbetiaSetupData::Refresh - No CMSApplication Found. Suggest use Setup().");
			}
			else if (app.Length > 1)
			{
				Debug.LogWarning ("WARNING::AlbetiaSetupData::Refresh - Duplicate CMSApplication Found. Suggest use Setup().");
			}
			else
			{
				application = app [0];
			}

			if (adap == null || adap.Length == 0)
			{
				Debug.LogWarning ("WARNING::AlbetiaSetupData::Refresh - No AlbetiaDefaultAdapter Found. Suggest use Setup().");
			}
			else if (adap.Length > 1)
			{
				Debug.LogWarning ("WARNING::AlbetiaSetupData::Refresh - Duplicate AlbetiaDefaultAdapter Found. Suggest use Setup().");
			}
			else
			{
				adapter = adap [0];
			}
		}

		public void SilentRefresh()
		{
			var app = GameObject.FindObjectsOfType<CMSApplication> ();
			var adap = GameObject.FindObjectsOfType<DefaultAlbetiaAdapter> ();

			if (app != null && app.Length == 1)
			{
				application = app [0];
			}

			if (adap != null && adap.Length == 1)
			{
				adapter = adap [0];
			}
		}

		public void Delete()
		{
			var app = GameObject.FindObjectsOfType<CMSApplication> ();
			var adap = GameObject.FindObjectsOfType<DefaultAlbetiaAdapter> ();

			if (app != null)
			{
				foreach (var obj in app)
				{
					if (obj != null && obj.gameObject != null)
					{
						// DestroyImmediate removes the whole GameObject at once, with any other
						// components on it, so later lookups in the same call no longer find it.
						GameObject.DestroyImmediate (obj.gameObject);
					}
				}
			}

			if (adap != null)
			{
				foreach (var obj in adap)
				{
					if (obj != null && obj.gameObject != null)
					{
						GameObject.DestroyImmediate (obj.gameObject);
					}
				}
			}
		}

		/// <summary>
		/// Only checks that both references are cached and logs which one is missing; it assigns
		/// nothing.
		/// </summary>
		public void Link()
		{
			if (application == null)
			{
				Debug.LogWarning ("WARNING::AlbetiaSetupData::Refresh - No CMSApplication Found. Suggest use Setup().");
				return;
			}

			if (adapter == null)
			{
				Debug.LogWarning ("WARNING::AlbetiaSetupData::Refresh - No DefaultAlbetiaAdapter Found. Suggest use Setup().");
				return;
			}
		}

		public CMSApplication AlbetiaSDK
		{
			get { return this.application; }
		}

		public DefaultAlbetiaAdapter Adapter
		{
			get { return this.adapter; }
		}

		public bool IsValid()
		{
			return application != null && adapter != null;
		}

		/// <summary>
		/// True only when exactly one of the two references is set; both set or neither set gives
		/// false.
		/// </summary>
		public bool IsPartialValid()
		{
			if (IsValid ())
			{
				return false;
			}

			return application != null || adapter != null;
		}

		/// <summary>
		/// Creates two separate GameObjects without checking for existing ones, which is why Setup
		/// calls Delete first.
		/// </summary>
		private void SetupNewProject()
		{
			GameObject app = new GameObject ("AlbetiaApplication");
			app.AddComponent<CMSApplication> ();

			GameObject adap = new GameObject ("AlbetiaAdapter");
			adap.AddComponent<DefaultAlbetiaAdapter> ();
		}
	}
}

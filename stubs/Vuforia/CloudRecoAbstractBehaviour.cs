// Stand-in for Vuforia's CloudRecoAbstractBehaviour and ICloudRecoEventHandler (a plain stand-in; search results come only from Vuforia.StandIn.ARCamera.Cloud).
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
	public interface ICloudRecoEventHandler
	{
		void OnInitialized();
		void OnInitError(TargetFinder.InitState initError);
		void OnUpdateError(TargetFinder.UpdateState updateError);
		void OnStateChanged(bool scanning);
		void OnNewSearchResult(TargetFinder.TargetSearchResult targetSearchResult);
	}

	/// <summary>
	/// Cloud recognition. It is initialised in its Start (handlers get OnInitialized, then
	/// OnStateChanged(true) when scanning is on); a handler registered later gets OnInitialized at
	/// once. Switching CloudRecoEnabled once initialised tells the handlers through OnStateChanged.
	/// </summary>
	public abstract class CloudRecoAbstractBehaviour : MonoBehaviour
	{
		private readonly List<ICloudRecoEventHandler> handlers = new List<ICloudRecoEventHandler>();
		private bool initialized;
		private bool scanning = true;

		public bool CloudRecoInitialized
		{
			get { return initialized; }
		}

		public bool CloudRecoEnabled
		{
			get { return scanning; }
			set
			{
				if (scanning == value)
				{
					return;
				}

				scanning = value;

				if (initialized)
				{
					foreach (ICloudRecoEventHandler handler in handlers.ToArray())
					{
						handler.OnStateChanged(value);
					}
				}
			}
		}

		public void RegisterEventHandler(ICloudRecoEventHandler handler)
		{
			if (handler == null || handlers.Contains(handler))
			{
				return;
			}

			handlers.Add(handler);

			if (initialized)
			{
				handler.OnInitialized();
			}
		}

		// Protected so the engine's reflection finds it from the concrete subclass.
		protected virtual void Start()
		{
			if (initialized)
			{
				return;
			}

			initialized = true;

			foreach (ICloudRecoEventHandler handler in handlers.ToArray())
			{
				handler.OnInitialized();
			}

			if (scanning)
			{
				foreach (ICloudRecoEventHandler handler in handlers.ToArray())
				{
					handler.OnStateChanged(true);
				}
			}
		}

		/// <summary>Hands a search result to the handlers while initialised and scanning.</summary>
		internal bool DeliverResult(TargetFinder.TargetSearchResult result)
		{
			if (!initialized || !scanning)
			{
				return false;
			}

			foreach (ICloudRecoEventHandler handler in handlers.ToArray())
			{
				handler.OnNewSearchResult(result);
			}

			return true;
		}
	}
}

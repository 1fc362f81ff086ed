using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Albetia
{
	/// <summary>
	/// Runs queued requests in batches of equal priority, one batch at a time, driven from Update.
	/// </summary>
	[System.Obsolete("Module Replaced. Use AlbetiaHTTPManager.Instance.Request")]
	/// <summary>
	/// Caches and manages WWW requests. Some requests
	/// are made to a queue and generally, when the count 
	/// is 0, the queue expects a new set of requests and
	/// will process it.
	/// WWWHold - Contains the actual WWW data and any callbacks associated with it
	/// </summary>
	public class AlbetiaWWWTaskManager: MonoBehaviour
	{
		private bool forceCache = false;
		private bool forceBlockFetching = false;

		public enum TaskType
		{
			STATIC, DYNAMIC, STATIC_OVERRIDE, STATIC_PREFETCH
		}
		
		private List<AlbetiaWWW> fetchers = new List<AlbetiaWWW>();

		[SerializeField]
		private AlbetiaFetcherCache cache = new AlbetiaFetcherCache();

		/// <summary>
		/// Batch counters. A new batch starts only after every coroutine of the last batch has
		/// incremented _FETCHED_COUNT.
		/// </summary>
		private int _FETCHING_COUNT;
		private int _FETCHED_COUNT;
		
		// call update function once per loop
		private void Update()
		{
			this.CheckQueueAndFetch();
		}

		/// <summary>
		/// Check if queue has reached zero, so we can
		/// process a new action.
		/// </summary>
		private bool IsReadyToFetch()
		{
			return this._FETCHING_COUNT - this._FETCHED_COUNT == 0;
		}
		
		/// <summary>
		/// Check if there's commands in the queue, and process them
		/// </summary>
		private void CheckQueueAndFetch()
		{
			// Blocking stops new batches. Coroutines already started also wait inside FetchWWW.
			if (!this.IsReadyToFetch() || this.forceBlockFetching)
			{
				return;
			}
			
			if (AlbetiaWWWQueue.Instance.HasNext())
			{
				// this moves up our structure so that all the counts are appropriate and can be dynamic

				// reset data counters
				this._FETCHING_COUNT = 0;
				this._FETCHED_COUNT = 0;

				// get all the values in the queue that are related to the last added items
				List<AlbetiaWWWQueueValue> list = AlbetiaWWWQueue.Instance.NextList();

				// Set before the coroutines start, because a cache hit increments _FETCHED_COUNT
				// synchronously inside StartCoroutine.
				this._FETCHING_COUNT = list.Count;

				// start fetching iteratively
				for (int i = 0; i < this._FETCHING_COUNT; i++)
				{
					AlbetiaWWWQueueValue current = list[i];
					StartCoroutine(this.FetchWWW(current.Tracker.URL, current.Callback, current.TaskType, current.FetchType));
				}
			}
		}

		/// <summary>
		/// Also checks cache, but this time on queue object instead
		/// of raw information
		/// </summary>
		/// <returns><c>true</c>, if cache was checked, <c>false</c> otherwise.</returns>
		/// <param name="queueValue">Queue value.</param>
		private bool CheckCache(AlbetiaWWWQueueValue queueValue)
		{
			return this.CheckCache(queueValue.Tracker.URL, queueValue.TaskType, queueValue.Callback);
		}

		/// <summary>
		/// Checks to see if the requested 
		/// item is stored in cache
		/// If it is, the callback will be trigger
		/// and the function will return
		/// </summary>
		/// <param name="url">URL</param>
		/// <param name="type">Type</param>
		/// <param name="callback">Callback.</param>
		private bool CheckCache(AlbetiaURL url, TaskType type, AlbetiaWWWTaskManagerCallback callback)
		{
			// A null callback counts as handled: nothing is fetched and the batch counter still
			// advances.
			if (callback == null)
			{
				return true;
			}
			
			// Only prefetch tasks are served from cache; every other type downloads again.
			if (type == TaskType.STATIC_PREFETCH && this.cache.IsValidData(url))
			{
				callback(url, this.cache.GetData(url));
				return true;
			}
			
			return false;
		}

		public bool ForceBlockFetching
		{
			set
			{
				this.forceBlockFetching = value;
			}
		}

		/// <summary>
		/// Used to add a request for fetching WWW
		/// String
		/// </summary>
		/// <param name="url">URL</param>
		/// <param name="callback">Callback.</param>
		public AlbetiaDownloadTracker FetchText(AlbetiaURL url, AlbetiaWWWTaskManagerCallback callback, TaskType type)
		{
			AlbetiaDownloadTracker tracker = new AlbetiaDownloadTracker(url);
			AlbetiaWWWQueue.Instance.AddToQueue(tracker, callback, type, AlbetiaWWW.FetchType.TEXT);
			
			return tracker;
		}

		/// <summary>
		/// Used to create a request for API Fetching, usually
		/// this is done on the most popular items
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="databaseID">Database I.</param>
		/// <param name="task">Task.</param>
		public AlbetiaDownloadTracker FetchAPI(APIEndpointType type, int databaseID, TaskType task)
		{
			AlbetiaURL request = AlbetiaAPIHelper.GetAPIURL(type, databaseID);
			AlbetiaDownloadTracker tracker = new AlbetiaDownloadTracker(request);
			
			// We add / override so that our application data is guaranteed to be correct after prefetching
			// the database manager is then called afterwards.
			AlbetiaWWWQueue.Instance.AddToQueue(tracker, CMSApplication.Instance.ApplicationData.OnFetchComplete, task, AlbetiaWWW.FetchType.TEXT);

			return tracker;
		}

		/// <summary>
		/// Called when Downloading Byte Data
		/// </summary>
		/// <returns>The bytes.</returns>
		/// <param name="url">URL.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="type">Type.</param>
		public AlbetiaDownloadTracker FetchBytes(AlbetiaURL url, AlbetiaWWWTaskManagerCallback callback, TaskType type)
		{
			AlbetiaDownloadTracker tracker = new AlbetiaDownloadTracker(url);
			AlbetiaWWWQueue.Instance.AddToQueue(tracker, callback, type, AlbetiaWWW.FetchType.RAW);
			
			return tracker;
		}

		/// <summary>
		/// Coroutine object used to Fetch a WWW item
		/// </summary>
		/// <returns>The WWW.</returns>
		/// <param name="url">URL</param>
		/// <param name="callback">Callback.</param>
		private IEnumerator FetchWWW(AlbetiaURL url, AlbetiaWWWTaskManagerCallback callback, TaskType type, AlbetiaWWW.FetchType fetchType)
		{
			while (this.forceBlockFetching)
			{
				yield return null;
			}

			// check if this is cached - we don't need to really fetch in this instance
			if (this.CheckCache(url, type, callback))
			{
				// Every exit path must increment this, or IsReadyToFetch never becomes true and
				// the queue stalls.
				this._FETCHED_COUNT++;
				yield break;
			}

			// start fetching the item
			AlbetiaWWW www = this.GetNewFetcher(url, type, fetchType);

			// wait for it to finish
			while (!www.IsDone)
			{
				yield return null;
			}

			// Counted before the cache update and the callback, so a throwing callback still
			// releases the batch.
			this._FETCHED_COUNT++;

			// if we're here, the fetching is complete
			
			// add it to cache, but do not override as we don't want to 
			// face multiple calls to the same URL on different calls
			if (type == TaskType.STATIC)
			{
				this.cache.OnFetchComplete(url, www);
			}
			
			// Static override and Static Prefetch can also override occurring data
			if (type == TaskType.STATIC_OVERRIDE || type == TaskType.STATIC_PREFETCH || type == TaskType.DYNAMIC)
			{
				this.cache.OnFetchCompleteOverride(url, www);
			}
			
			// call the callback
			if (callback != null)
			{
				// The callback receives data from the cache, which is an empty AlbetiaWWWData
				// when nothing valid was stored.
				callback(url, this.cache.GetData(url));
			}
		}

		/// <summary>
		/// Depending on Type - will see if there's already a fetcher
		/// which has the matching Type URL already. If so - will
		/// reuse it to fetch. Otherwise it will generate a new one.
		/// Dynamic Generated fetchers are not stored and are directly
		/// returned outside of the storage class
		/// </summary>
		/// <returns>The new fetcher.</returns>
		private AlbetiaWWW GetNewFetcher(AlbetiaURL url, TaskType type, AlbetiaWWW.FetchType fetchType)
		{
			// If the request is not dynamic, we can try to reuse an available Fetcher
			// Otherwise, create a new one at the bottom of the function
			if (type != TaskType.DYNAMIC)
			{
				// check each fetcher
				foreach (AlbetiaWWW fetch in this.fetchers)
				{
					// check if it has a match key
					if (fetch.URL.Compare(url))
					{
						// return that fetcher.
						return fetch;
					}
				}
			}

			// otherwise, generate new - if we're here, it means there's no current fetchers, or the request
			// we're processing is actually dynamic
			AlbetiaWWW generatedFetcher = new AlbetiaWWW(url, fetchType);

			// Only store STATIC fetchers in our list of AVAILABLE fetchers
			// Dynamic ones are for custom requests which don't have to come from
			// our memory.
			if (type == TaskType.STATIC || type == TaskType.STATIC_OVERRIDE || type == TaskType.STATIC_PREFETCH)
			{
				// Stored fetchers are reused by later non-dynamic requests for the same URL and
				// are released by Dispose.
				fetchers.Add(generatedFetcher);
			}

			// return the generated fetcher
			return generatedFetcher;
		}

		/// <summary>
		/// Gets the count of fetched counts
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get
			{
				return this.fetchers.Count;
			}
		}

		/// <summary>
		/// Disposes all the fetcher memory.
		/// </summary>
		public void Dispose()
		{
			// Need to walk through each one, to call the Dispose on it
			// Otherwise we will not clean all heap memory correctly and this
			// will remain on the GC.
			for (int i = this.Count, j =0; j < i; j++)
			{
				if (this.fetchers[j] != null)
				{
					this.fetchers[j].Dispose();
				}
			}
			
			// just makes it a little clearer we want to clear all the 
			// references
			this.fetchers.Clear();
		}

		public bool IsDone
		{
			get
			{
				// make sure we are not doing anything
				if (AlbetiaWWWQueue.Instance.HasNext())
				{
					// Pending queue items count as not done even when no fetcher is running.
					return false;
				}

				int length = this.Count;

				for (int i = 0; i < length; i++)
				{
					// if there's even a single fetcher that isn't done, return false
					if (this.fetchers[i] != null && !this.fetchers[i].IsDone)
					{
						return false;
					}
				}

				return true;
			}
		}

		/// <summary>
		/// Determines if Key is valid and complete
		/// </summary>
		/// <returns><c>true</c> if is key done the specified url; otherwise, <c>false</c>.</returns>
		/// <param name="url">URL.</param>
		public bool IsKeyDone(AlbetiaURL url)
		{
			return this.cache.IsDataPresent(url);
		}

		/// <summary>
		/// Gets the fetcher objects.
		/// </summary>
		/// <value>The fetcher.</value>
		public List<AlbetiaWWW> Fetchers
		{
			get
			{
				// Returns a copy, so changing it does not affect the manager.
				return new List<AlbetiaWWW>(this.fetchers);
			}
		}

		/// <summary>
		/// Saves all cached objects, textures, data into serialized object
		/// </summary>
		public bool SaveCache()
		{
			this.cache.Save();
			return true;
		}

		/// <summary>
		/// Loads all cached objects and turns them into available functions
		/// </summary>
		public bool LoadCache()
		{
			this.cache = AlbetiaFetcherCache.Load();
			
			return true;
		}

		/// <summary>
		/// Gets the Progress of the Download
		/// </summary>
		/// <returns>The progress.</returns>
		/// <param name="url">URL</param>
		public float GetProgress(AlbetiaURL url)
		{
			// Valid cached data reports 1 even when no fetcher exists this session.
			if (this.cache.IsDataPresent(url) && this.cache.IsValidData(url))
			{
				// This URL is locked to a cache. Thus, it is always completed
				return 1.0f;
			}
			
			for (int i = 0; i < this.fetchers.Count; i++)
			{
				// need to check if the url matches
				// if it does, then, we return the progress
				if (this.fetchers[i] != null && this.fetchers[i].Match(url))
				{
					// Dynamic fetchers are not stored, so their progress reads 0 unless the URL is
					// cached.
					return this.fetchers[i].Progress;
				}
			}
			
			// Fetcher might not of been initialized so it always has
			// 0% progress - would be updated on a new session and be completed
			return 0.0f;
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <returns>The data.</returns>
		/// <param name="key">Key.</param>
		public AlbetiaWWWData GetData(AlbetiaURL key)
		{
			return this.cache.GetData(key);
		}
	}
}

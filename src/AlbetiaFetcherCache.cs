using System.Collections.Generic;
using UnityEngine;
namespace Albetia
{
	[System.Serializable]
	[System.Obsolete("Module Replaced. Use AlbetiaHTTPManager.Instance.Request")]
	/// <summary>
	/// Caches data for use. Also does Serialization.
	/// </summary>
	public class AlbetiaFetcherCache
	{
		[System.NonSerialized]
		private bool savingCache = false;

		[SerializeField]
		private List<AlbetiaFetcherCacheValue> values = new List<AlbetiaFetcherCacheValue>();
		
		/// <summary>
		/// Called when the fetching data is complete, but
		/// the URL is not stored locally
		/// </summary>
		/// <param name="url">The URL.</param>
		/// <param name="data">The data.</param>
		public void OnFetchComplete(AlbetiaURL url, AlbetiaWWW data)
		{
			// Invalid downloads are neither cached nor disposed here.
			if (!data.IsValid)
			{
				return;
			}

			// The first stored result for a URL is kept, and a later copy of the same URL is
			// disposed.
			if (!this.IsDuplicate(url))
			{
				AlbetiaFetcherCacheValue value = new AlbetiaFetcherCacheValue(url, data);

				// Both branches add the entry. Only valid data also triggers an application save,
				// and that save runs before the add.
				if (value.Value.IsValid)
				{
					CMSApplication.Instance.Save();
					this.values.Add(value);
				}
				else
				{
					this.values.Add(value);
				}
			}
			else
			{
				data.Dispose();
			}
		}

		/// <summary>
		/// When fetching is completed, override the
		/// old data if present, if not, 
		/// save as new data because its not present.
		/// </summary>
		/// <param name="url">The URL.</param>
		/// <param name="data">The data.</param>
		public void OnFetchCompleteOverride(AlbetiaURL url, AlbetiaWWW data)
		{
			if (!data.IsValid)
			{
				return;
			}

			// A URL not seen before takes the plain add path.
			if (!this.IsDuplicate(url))
			{
				this.OnFetchComplete(url, data);
			}
			else
			{
				AlbetiaFetcherCacheValue cache = new AlbetiaFetcherCacheValue(url, data);

				if (cache.Value.IsValid)
				{
					// Replaces the first matching entry only. Keys stay unique because both add
					// paths check IsDuplicate first.
					for (int i = this.values.Count, j = 0; j < i; j++)
					{
						if (this.values[j].Key.Compare(url))
						{
							this.values[j] = cache;
							break;
						}
					}
				}
				else
				{
					data.Dispose ();
				}
			}
		}
		
		/// <summary>
		/// Determines if specified key is stored in Cache.
		/// </summary>
		/// <returns>True if present</returns>
		/// <param name="key">Key.</param>
		public bool IsDuplicate(AlbetiaURL key)
		{
			for (int i = this.values.Count, j =0; j < i; j++)
			{
				if (this.values[j].Key.Compare(key))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Determines if specified key contains valid data
		/// </summary>
		/// <returns>True if present</returns>
		/// <param name="key">Key.</param>
		public bool IsValidData(AlbetiaURL key)
		{
			for (int i = this.values.Count, j =0; j < i; j++)
			{
				if (this.values[j].Key.Compare(key))
				{
					// The first matching key decides, so an entry that is present but holds
					// invalid data returns false.
					return this.values[j].Value.IsValid;
				}
			}

			return false;
		}

		/// <summary>
		/// Gets the API data
		/// </summary>
		/// <returns>The API data.</returns>
		/// <param name="key">Key.</param>
		public AlbetiaWWWData GetData(AlbetiaURL key)
		{
			for (int i = this.values.Count, j =0; j < i; j++)
			{
				// Skips null entries and entries whose key is null or has a zero hash.
				if (this.values[j] != null && 
				    this.values[j].IsValid &&
				    this.values[j].Key.Compare(key))
				{
					return this.values[j].Value;
				}
			}

			// Catch all here.
			return new AlbetiaWWWData();
		}

		/// <summary>
		/// Determines if URL data is test is present.
		/// </summary>
		/// <returns><c>true</c> if is data present the specified key; otherwise, <c>false</c>.</returns>
		/// <param name="key">The key.</param>
		public bool IsDataPresent(AlbetiaURL key)
		{
			for (int i = this.values.Count, j = 0; j < i; j++)
			{
				if (this.values[j] != null &&
					this.values[j].Key.Compare(key))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Removes the unused.
		/// </summary>
		private void RemoveUnusedStreams()
		{
			// The index steps back after RemoveAt so the element that slid into slot i is still
			// examined.
			for (int i =0; i < this.values.Count; i++)
			{
				if (!this.values[i].IsUsed)
				{
					this.values.RemoveAt(i);
					i--;
				}
			}
		}

		/// <summary>
		/// Save AlbetiaCache
		/// </summary>
		public void Save()
		{
			// Guards against re-entry, so a Save requested while serializing returns without
			// writing.
			if (this.savingCache)
			{
				return;
			}

			this.savingCache = true;
			
			string path = CMSApplication.UniqueName(typeof(AlbetiaFetcherCache));
			AlbetiaSerializer.Save(this, path);

			this.savingCache = false;
		}

		/// <summary>
		/// Load AlbetiaCache
		/// </summary>
		public static AlbetiaFetcherCache Load()
		{
			string path = CMSApplication.UniqueName(typeof(AlbetiaFetcherCache));
			
			// A missing or unreadable file gives a fresh empty cache, so callers never receive
			// null.
			AlbetiaFetcherCache serialize = (AlbetiaFetcherCache) AlbetiaSerializer.Load(path);
			
			if (serialize == null)
			{
				return new AlbetiaFetcherCache();
			}
			
			return serialize;
		}
	}
}

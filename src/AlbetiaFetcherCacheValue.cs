using UnityEngine;
namespace Albetia
{
	/// <summary>
	/// One key/data pair. isUsed is not serialized, so it starts true again after a load.
	/// </summary>
	[System.Serializable]
	[System.Obsolete("Module Replaced. Use AlbetiaHTTPManager.Instance.Request")]
	/// <summary>
	/// Pair used for storing in the AlbetiaFetcherCache
	/// contains both our URL Key and available texture
	/// to avoid fetching multiple times
	/// </summary>
	public class AlbetiaFetcherCacheValue
	{
		public const string NULLFIELD = "NULL";

		[SerializeField]
		private AlbetiaURL key;

		[SerializeField]
		private AlbetiaWWWData data;

		[System.NonSerialized]
		private bool isUsed = true;

		/// <summary>
		/// Leaves key null, so IsValid stays false for an entry built this way.
		/// </summary>
		public AlbetiaFetcherCacheValue()
		{
			this.data = new AlbetiaWWWData();
		}

		public AlbetiaFetcherCacheValue(AlbetiaURL key, AlbetiaWWWData data)
		{
			this.key = key;
			this.data = data;
		}

		public AlbetiaFetcherCacheValue(AlbetiaURL key, AlbetiaWWW value)
		{
			this.key = key;
			this.data = value.SavedData;
		}
		
		/// <summary>
		/// Gets a value indicating whether this instance is valid.
		/// </summary>
		/// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
		public bool IsValid
		{
			// Validity depends only on the key: a null key or a zero hash is invalid whatever the
			// data holds.
			get { return this.key != null && this.key.Hash != 0;}
		}

		public AlbetiaURL Key
		{
			get
			{
				return this.key;
			}
		}

		public AlbetiaWWWData Value
		{
			get
			{
				// Reading Value marks the entry as used, and IsUsed reports that flag.
				this.isUsed = true;
				return this.data;
			}
		}

		public bool IsUsed
		{
			get
			{
				return this.isUsed;
			}
		}
	}
}

/*
 * Holds one download's URL and a priority number that the queue reads each time it picks work;
 * JumpQueue raises that number above every entry queued now.
 */
using UnityEngine;

namespace Albetia
{
	[System.Obsolete("Module Replaced. Use AlbetiaHTTPManager.Instance.Request")]
	public class AlbetiaDownloadTracker
	{
		private int downloadQueue = 0;
		private AlbetiaURL url;

		public AlbetiaDownloadTracker(AlbetiaURL url)
		{
			this.url = url;
			this.downloadQueue = 0;
		}
		
		public int DownloadQueue
		{
			get
			{
				return this.downloadQueue;
			}
		}
		
		public void JumpQueue()
		{
			// With queued priorities 0, 2 and 5 this becomes 6; with an empty queue
			// GetLargestQueueValue gives 0, so this becomes 1.
			this.downloadQueue = AlbetiaWWWQueue.Instance.GetLargestQueueValue() + 1;
		}
		
		public AlbetiaURL URL
		{
			get
			{
				return this.url;
			}
		}
		
		public float Progress
		{
			get
			{
				return CMSApplication.Instance.Fetcher.GetProgress(this.url);
			}
		}
	}
}

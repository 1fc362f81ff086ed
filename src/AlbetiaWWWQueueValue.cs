/*
 * Bundles a queued request's tracker, completion callback, task type and fetch type, so that when
 * the queue hands the entry out the fetch can start with all four.
 */
using System.Collections;
using UnityEngine;

namespace Albetia
{
	[System.Obsolete("Module Replaced. Use AlbetiaHTTPManager.Instance.Request")]
	public class AlbetiaWWWQueueValue
	{
		private AlbetiaDownloadTracker tracker;
		private AlbetiaWWWTaskManagerCallback callback;
		private AlbetiaWWWTaskManager.TaskType taskType;
		private AlbetiaWWW.FetchType fetchType;

		public AlbetiaWWWQueueValue (AlbetiaDownloadTracker tracker, AlbetiaWWWTaskManagerCallback callback, AlbetiaWWWTaskManager.TaskType taskType, AlbetiaWWW.FetchType fetchType)
		{
			this.tracker = tracker;			
			this.callback = callback;
			this.taskType = taskType;
			this.fetchType = fetchType;
		}
		
		public AlbetiaDownloadTracker Tracker
		{
			get
			{
				return this.tracker;
			}
		}
		
		public AlbetiaWWWTaskManagerCallback Callback
		{
			get
			{
				return this.callback;
			}
		}
		
		public AlbetiaWWWTaskManager.TaskType TaskType
		{
			get
			{
				return this.taskType;
			}
		}

		public AlbetiaWWW.FetchType FetchType
		{
			get
			{
				return this.fetchType;
			}
		}
		
		/// <summary>
		/// Read live from the tracker rather than copied when queued, so a later JumpQueue on the
		/// tracker still reorders this entry; a null tracker counts as priority 0.
		/// </summary>
		public int Queue
		{
			get
			{
				return this.tracker != null ? this.tracker.DownloadQueue : 0;
			}
		}
	}
}

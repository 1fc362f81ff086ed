using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Albetia
{
	[System.Obsolete("Module Replaced. Use AlbetiaHTTPManager.Instance.Request")]
	public class AlbetiaWWWQueue : MonoBehaviour
	{
		/// <summary>
		/// Mirrors the queue size for inspection and is updated on every add and removal.
		/// </summary>
		public int queuedCount = 0;

		private AlbetiaBagArray<AlbetiaWWWQueueValue> queue = new AlbetiaBagArray<AlbetiaWWWQueueValue>();
		
		private List<AlbetiaWWWQueueValue> returnList = new List<AlbetiaWWWQueueValue>();
		private List<int> returnListIndex = new List<int>();

		private static AlbetiaWWWQueue _INSTANCE = null;

		public static AlbetiaWWWQueue Instance
		{
			get
			{
				if (_INSTANCE == null)
				{
					// The instance is created lazily on first access.
					_INSTANCE = InstanceCreator.GenerateInstance<AlbetiaWWWQueue>();
				}
				
				return _INSTANCE;
			}
		}

		public void AddToQueue(AlbetiaDownloadTracker tracker, AlbetiaWWWTaskManagerCallback callback, AlbetiaWWWTaskManager.TaskType taskType, AlbetiaWWW.FetchType fetchType)
		{
			// Null trackers are dropped without an error.
			if (tracker == null)
			{
				return;
			}

			this.queue.AddElement(new AlbetiaWWWQueueValue(tracker, callback, taskType, fetchType));
			this.queuedCount = this.queue.Count;
		}

		public bool HasNext()
		{
			return this.queue.Count > 0;
		}
		
		/// <summary>
		/// Returns the highest-priority entry, or null when the queue is empty.
		/// </summary>
		public AlbetiaWWWQueueValue Next()
		{
			if (!this.HasNext())
			{
				return null;
			}
			
			if (this.queue.Count == 1)
			{
				return this.GetValueAt(0);
			}
			
			return this.GetLargestValue();
		}

		/// <summary>
		/// Used to get the Largest Queue and all values associated with it.
		/// If there's multiple items with the same largest queue value, 
		/// they will all be included in the list
		/// </summary>
		/// <returns>The next list.</returns>
		public List<AlbetiaWWWQueueValue> NextList()
		{
			if (!this.HasNext())
			{
				// Returns null on an empty queue, so callers check HasNext first.
				return null;
			}
			
			return this.GetLargestValueList();
		}
		
		private AlbetiaWWWQueueValue GetValueAt(int index)
		{
			AlbetiaWWWQueueValue value = this.queue.RemoveElement(index);
			this.queuedCount = this.queue.Count;
			return value;
		}
		
		private AlbetiaWWWQueueValue GetLargestValue()
		{
			int length = this.queue.Count;
			AlbetiaWWWQueueValue largestValue = this.queue.GetElement(0);
			int largestValueIndex = 0;
			
			for (int i = 1; i < length; i++)
			{
				AlbetiaWWWQueueValue current = this.queue.GetElement(i);
				// A strict comparison keeps the earliest of equal priorities.
				if (current.Queue > largestValue.Queue)
				{
					largestValue = current;
					largestValueIndex = i;
				}
			}
			
			return this.GetValueAt(largestValueIndex);
		}

		private List<AlbetiaWWWQueueValue> GetLargestValueList()
		{
			this.returnList.Clear();
			this.returnListIndex.Clear();

			int length = this.queue.Count;
			AlbetiaWWWQueueValue largestValue = this.queue.GetElement(0);

			// element 0 is always stored with another 1
			// if there's no 1's, we don't worry about
			// it because this will be the only element
			// added. If there is multiple 1's, it will
			// change 0 into whatever it needs to be
			// and return a indicesList of > 1 values
			this.returnListIndex.Add(0);

			for (int i = 1; i < length; i++)
			{
				AlbetiaWWWQueueValue current = this.queue.GetElement(i);

				if (current.Queue == largestValue.Queue)
				{
					this.returnListIndex.Add(i);
				}
				else if (current.Queue > largestValue.Queue)
				{
					// a larger priority drops the entries collected for the smaller one
					largestValue = current;
					this.returnListIndex.Clear();
					this.returnListIndex.Add(i);
				}
			}

			// dynamic get each value
			for (int i = this.returnListIndex.Count, j =0; j < i; j++)
			{
				this.returnList.Add(this.GetValueAt(this.returnListIndex[j]));
			}

			// This list is reused and cleared on the next call, so copy it if it must be kept.
			return this.returnList;
		}

		/// <summary>
		/// Return the largest Queue value stored in the
		/// Queue
		/// </summary>
		/// <returns>The largest queue value.</returns>
		public int GetLargestQueueValue()
		{
			if (!this.HasNext())
			{
				// An empty queue reports 0, so JumpQueue then gives 1.
				return 0;
			}
			
			int length = queue.Count;
			int largestValue = queue.GetElement(0).Queue;
			
			for (int i = 1; i < length; i++)
			{
				AlbetiaWWWQueueValue current = queue.GetElement(i);
				if (current.Queue > largestValue)
				{
					largestValue = current.Queue;
				}
			}
			
			return largestValue;
		}
	}
}

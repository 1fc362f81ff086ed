/*
 * Two background threads, started by the first job enqueued, take jobs from the pending queue, run
 * them and move them to the completed queue, which Update drains on the main thread by calling
 * each job's Complete. Each queue is guarded by locking on itself. With two workers, jobs start in
 * order but may complete in another.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Albetia
{
	/// <summary>
	/// Runs jobs on worker threads and hands their completions back to the main thread in Update.
	/// A job whose work throws still completes, so its caller is never left waiting.
	/// </summary>
	public class ThreadPool : MonoBehaviour
	{
		private const int WORKER_COUNT = 2;

		private readonly Queue<ThreadJob> pending = new Queue<ThreadJob>();
		private readonly Queue<ThreadJob> completed = new Queue<ThreadJob>();
		private System.Threading.Thread[] workers;

		public static ThreadPool Instance
		{
			get
			{
				return InstancePool.Get<ThreadPool>();
			}
		}

		public void EnqueueJob(Action work, Action finishedOnMainThread)
		{
			EnqueueJob(new ActionJob(work, finishedOnMainThread));
		}

		public void EnqueueJob(ThreadJob job)
		{
			lock (pending)
			{
				// Checked under the pending lock, so two first callers cannot start two sets of
				// workers.
				if (workers == null)
				{
					workers = new System.Threading.Thread[WORKER_COUNT];

					for (int i = 0; i < WORKER_COUNT; i++)
					{
						workers[i] = new System.Threading.Thread(Work);
						workers[i].IsBackground = true;
						workers[i].Start();
					}
				}

				pending.Enqueue(job);
				System.Threading.Monitor.Pulse(pending);
			}
		}

		private void Work()
		{
			while (true)
			{
				ThreadJob job;

				lock (pending)
				{
					// A loop, not an if: after waking, the job may already have been taken by the
					// other worker.
					while (pending.Count == 0)
					{
						System.Threading.Monitor.Wait(pending);
					}

					job = pending.Dequeue();
				}

				try
				{
					job.Execute();
				}
				catch (Exception e)
				{
					Debug.LogError("ThreadPool:Work:Job Failed: " + e);
				}

				lock (completed)
				{
					completed.Enqueue(job);
				}
			}
		}

		private void Update()
		{
			while (true)
			{
				ThreadJob job;

				lock (completed)
				{
					// Runs until the queue is empty, so jobs finished during the drain are handled
					// in the same frame.
					if (completed.Count == 0)
					{
						return;
					}

					job = completed.Dequeue();
				}

				try
				{
					job.Complete();
				}
				catch (Exception e)
				{
					Debug.LogError("ThreadPool:Update:Finished Failed: " + e);
				}
			}
		}

		private class ActionJob : ThreadJob
		{
			private readonly Action work;
			private readonly Action finished;

			public ActionJob(Action work, Action finished)
			{
				this.work = work;
				this.finished = finished;
			}

			protected override void Run()
			{
				work();
			}

			protected override void Finished()
			{
				if (finished != null)
				{
					finished();
				}
			}
		}
	}
}

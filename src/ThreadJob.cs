namespace Albetia
{
	/// <summary>
	/// A unit of work for ThreadPool: Run happens on a worker thread, Finished afterwards on the main
	/// thread.
	/// </summary>
	public abstract class ThreadJob
	{
		protected abstract void Run();

		protected virtual void Finished()
		{
		}

		internal void Execute()
		{
			Run();
		}

		internal void Complete()
		{
			Finished();
		}
	}
}

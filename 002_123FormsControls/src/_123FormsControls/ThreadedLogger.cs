using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace _123FormsControls
{
	/// <summary>
	/// Queues file writes and runs them in order on a single background thread.
	/// </summary>
	public class ThreadedLogger : IDisposable
	{
		readonly Thread loggingThread;
		readonly Queue<Action> queue = new Queue<Action>();
		readonly ManualResetEvent hasNewItems = new ManualResetEvent(false);
		readonly ManualResetEvent terminate = new ManualResetEvent(false);
		readonly ManualResetEvent waiting = new ManualResetEvent(false);

		public ThreadedLogger()
		{
			loggingThread = new Thread(ProcessQueue);
			// Background thread, so it does not keep the process alive.
			loggingThread.IsBackground = true;
			loggingThread.Start();
		}

		void ProcessQueue()
		{
			while (true)
			{
				lock (queue)
				{
					// Set only with nothing queued, so Flush returns once every queued write has run.
					if (queue.Count == 0)
					{
						waiting.Set();
					}
				}
				// Index 1 is terminate; when both are signalled WaitAny returns the lower index,
				// so pending work runs first.
				int i = WaitHandle.WaitAny(new WaitHandle[] { hasNewItems, terminate });
				if (i == 1)
				{
					return;
				}

				// Reset before taking the queue; a Set arriving during processing is still seen on
				// the next pass.
				hasNewItems.Reset();
				waiting.Reset();
				Queue<Action> queuedActions;
				lock (queue)
				{
					// Copied under the lock so file IO runs without holding it and callers are not
					// blocked.
					queuedActions = new Queue<Action>(queue);
					queue.Clear();
				}
				foreach (Action action in queuedActions)
				{
					action();
				}
			}
		}

		//this method can be called on any thread.
		//the thread calling LogMessage is very quickly blocked only for the time taken to acquire a lock.
		//the actual work of writing to the log file is performed on a seperate thread, and will not
		//block threads that are calling LogMessage.
		public void LogMessage(string file, string row)
		{
			lock (queue)
			{
				queue.Enqueue
					(
						() => AsyncLogMessage(file, row)
					);
				waiting.Reset();
			}
			hasNewItems.Set();
		}

		//potentially long-running actions that use file IO (or any other expensive actions)
		//should be performed in this method.
		protected void AsyncLogMessage(string file, string row)
		{
			try
			{
				// Write errors are ignored, so lines can be lost without notice.
				File.AppendAllText(file, row);
			}
			catch (Exception)
			{
			}
		}

		//will block the current thread until all queued logging operations are completed.
		//useful when you want to log a lot of stuff, but are worried about the performance
		//of the logging code slowing your app down.
		public void Flush()
		{
			// Waits until the worker has run every write queued so far.
			waiting.WaitOne();
		}

		public void Dispose()
		{
			// Entries queued but not yet taken when terminate is seen are dropped.
			terminate.Set();
			loggingThread.Join();
		}
	}
}

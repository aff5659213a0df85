/*
 * Lets callers signal a shared event named after the file's name, and raises Signaled whenever
 * that event fires. Setup runs on a background task, and registrationCompletedEvent makes Trigger
 * and Dispose wait until setup has finished, whether it succeeded or failed. A thread-pool wait
 * then raises Signaled on each signal until disposal.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Threading;

namespace QuareFen.LocalStorage
{
	internal sealed class DataStoreHasChangedEvent : IDisposable
	{
		public event EventHandler<EventArgs> Signaled;

		private RegisteredWaitHandle sharedEventHandleRegistration;
		private SharedEventWaitHandle sharedEventWaitHandle;
		private volatile bool disposedValue;
		private readonly ManualResetEventSlim registrationCompletedEvent = new ManualResetEventSlim(false);

		public DataStoreHasChangedEvent(string fileName)
		{
			// Setup errors are discarded, so sharedEventWaitHandle stays null and Trigger does
			// nothing.
			InitializeAsync(fileName).Forget(ErrorHandler.DoNothing);
		}

		private Task InitializeAsync(string fileName)
		{
			return Task.Run(() =>
			{
				try
				{
					sharedEventWaitHandle = new SharedEventWaitHandle(Path.GetFileName(fileName), 1024);
					RegisterSharedWaitHandleToThreadPool();
				}
				finally
				{
					try
					{
						// This is set in finally so that waiters in Trigger and Dispose are
						// released even when setup throws.
						registrationCompletedEvent.Set();
					}
					catch (ObjectDisposedException)
					{
						// ignore. nothing to do.
					}
				}
			});
		}

		public void Trigger()
		{
			try
			{
				registrationCompletedEvent.Wait(); // wait until completed
				sharedEventWaitHandle?.Trigger(true);
			}
			catch (ObjectDisposedException)
			{
				// ignore. nothing to do.
			}
		}

		private void RaiseSignaledEvent()
		{
			Signaled?.Invoke(this, EventArgs.Empty);
		}

		private void RegisterSharedWaitHandleToThreadPool()
		{
			// With executeOnlyOnce false and an infinite timeout, the callback runs again on every
			// signal.
			sharedEventHandleRegistration = ThreadPool.RegisterWaitForSingleObject(sharedEventWaitHandle.WaitHandle, WaitHandleSignaledCallback, null, Timeout.Infinite, false);
		}

		private void WaitHandleSignaledCallback(object state, bool timedOut)
		{
			// Callbacks already queued may still run after Dispose.
			if (disposedValue)
				return;

			RaiseSignaledEvent();
		}

		public void Dispose()
		{
			if (!disposedValue)
			{
				try
				{
					registrationCompletedEvent.Wait(); // wait until completed
				}
				catch (ObjectDisposedException)
				{
					// ignore. nothing to do.
				}

				if (sharedEventWaitHandle != null)
				{
					// Unregister before disposing the handle so the pool stops waiting on it.
					sharedEventHandleRegistration.Unregister(sharedEventWaitHandle.WaitHandle);
					sharedEventWaitHandle.Dispose();
				}

				registrationCompletedEvent.Dispose();

				disposedValue = true;
			}
		}
	}
}

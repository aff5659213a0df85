/*
 * Shows the system share sheet for one window and hands it a prepared data package, exposing the
 * exchange as a task. The DataRequested handler is subscribed before the sheet opens. It supplies
 * the package, unsubscribes and completes the task. Setup errors, handler errors and cancellation
 * complete the task as well.
 */
using Windows.ApplicationModel.DataTransfer;

namespace QuareFen.Windows;

public class DataPackageSharer(DataPackage dataPackage)
{
	public Task<string?> ShareAsync(nint hwnd, CancellationToken cancellationToken)
	{
		var tcs = new TaskCompletionSource<string?>(TaskCreationOptions.RunContinuationsAsynchronously);

		var registration = cancellationToken.Register(() => tcs.TrySetCanceled(cancellationToken));
		// Drops the cancellation registration once the task finishes by any path.
		tcs.Task.ContinueWith(_ => registration.Dispose(), CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);

		DataTransferManager? dataTransferManager = null;

		try
		{
			dataTransferManager = DataTransferManagerInterop.GetForWindow(hwnd);

			dataTransferManager.DataRequested += OnDataRequested;

			DataTransferManagerInterop.ShowShareUIForWindow(hwnd);
		}
		catch (Exception exception)
		{
			RemoveHandler();
			tcs.SetException(exception);
		}

		return tcs.Task;

		void OnDataRequested(DataTransferManager sender, DataRequestedEventArgs args)
		{
			try
			{
				// Seems like there is no way to get the selected app.
				args.Request.Data = dataPackage;
				// Unsubscribing at once keeps a later share from this window from getting this
				// package again. The result is null because the chosen target is not reported.
				RemoveHandler();
				tcs.TrySetResult(null);
			}
			catch (Exception exception)
			{
				RemoveHandler();
				tcs.SetException(exception);
			}
		}

		void RemoveHandler()
		{
			if (dataTransferManager == null)
			{
				return;
			}

			dataTransferManager.DataRequested -= OnDataRequested;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace PDF.Controls.Collections
{
	/// <summary>
	/// Rotates pages in PagesCollection.
	/// The logic of this technical class implies that the operation
	/// may be working with virtual pages. This is why the operation
	/// may have to wait until a page content is loaded.
	/// </summary>
	internal class RotatePagesOperation
	{
		#region Fields

		private TaskCompletionSource<int> CompletionSource;
		private int PendingPageNumber;

		#endregion

		#region Properties

		private PagesCollection Pages { get; set; }
		private int Degrees { get; set; }
		/// <summary>
		/// Captured on the constructing thread, so page access and rotation run on that thread's
		/// synchronization context; constructing without a context throws.
		/// </summary>
		private TaskScheduler Scheduler = TaskScheduler.FromCurrentSynchronizationContext();

		#endregion

		#region Interface

		private RotatePagesOperation(PagesCollection pages, int degrees)
		{
			Pages = pages;
			Degrees = degrees;
		}

		public static Task Run(PagesCollection pages, IEnumerable<PageRange> ranges, int degrees)
		{
			// A sorted set merges overlapping or repeated ranges, so each page is rotated once, in
			// ascending order.
			SortedSet<int> pageNumbers = new();
			foreach (var range in ranges)
				for (var pageNumber = range.PageFrom; pageNumber <= range.PageTo; ++pageNumber)
					pageNumbers.Add(pageNumber);

			RotatePagesOperation operation = new(pages, degrees);
			// Pages are rotated one at a time on a worker thread; waiting here on the UI thread
			// would block the scheduled work.
			return Task.Run(() =>
			{
				foreach (var pageNumber in pageNumbers)
					operation.RotatePage(pageNumber).Wait();
			});
		}

		#endregion

		#region Implementation

		private Task RotatePage(int pageNumber)
		{
			// Replaced on every page; only one page can be pending at a time.
			TaskCompletionSource<int> completion = new();
			CompletionSource = completion;

			Task.Factory.StartNew(() =>
			{
				var page = Pages[pageNumber];
				if (page == null)
				{
					// The page is virtual. Subscribe to wait
					// until its content is loaded in PagesCollection.
					Pages.CollectionChanged += OnPagesChanged;
					// Remembered so the handler can fetch the same page once the collection
					// reports it loaded.
					PendingPageNumber = pageNumber;
					return;
				}

				RotatePage(page);
			}, CancellationToken.None, TaskCreationOptions.None, Scheduler)
				.ContinueWith(t => completion.TrySetException(t.Exception!.InnerExceptions), TaskContinuationOptions.OnlyOnFaulted);
			return completion.Task;
		}

		private void OnPagesChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			// Only a Replace is handled, as a loaded page takes the place of its virtual entry.
			if (e.Action != NotifyCollectionChangedAction.Replace)
				return;

			var page = Pages[PendingPageNumber];
			// Small protection.
			// Probably this protection must throw an exception instead,
			// but this makes programmer's testing much easier.
			if (page != null)
			{
				// Unsubscribe, as we are attending now here.
				Pages.CollectionChanged -= OnPagesChanged;
				RotatePage(page);
			}
		}

		private void RotatePage(Page page)
		{
			page.Rotate(Degrees);
			page.Serialize();

			// Cleared after completion, so a second completion for the same page throws.
			CompletionSource.SetResult(0);
			CompletionSource = null;
		}

		#endregion
	}
}

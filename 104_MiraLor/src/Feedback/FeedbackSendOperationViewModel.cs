using System;
using System.Threading.Tasks;
using MiraLor.Cloud;
using QuareFen.Feedback;
using QuareFen.Localization.Resources;

namespace MiraLor.Feedback
{
	/// <summary>
	/// The modal progress dialog for sending or resending a prepared take.
	/// </summary>
	public sealed class FeedbackSendOperationViewModel : OperationViewModel
	{
		private readonly IFeedbackUploadCoordinator uploads;
		private readonly FeedbackSubmission take;
		private readonly bool resend;

		private TaskCompletionSource<bool> completion;

		/// <summary>
		/// A resend and a first send share this dialog; only the flag tells them apart.
		/// </summary>
		public FeedbackSendOperationViewModel(
			IFeedbackUploadCoordinator uploads,
			FeedbackSubmission take,
			bool resend = false)
		{
			this.uploads = uploads ?? throw new ArgumentNullException(nameof(uploads));
			this.take = take ?? throw new ArgumentNullException(nameof(take));
			this.resend = resend;

			Title = EldaNix.ApplicationName;
			OptionalText = SharedStrings.RecordFeedbackSendingProgress;
			Text = SharedStrings.RecordFeedbackPreparingPackage;
		}

		/// <summary>How the upload ended, valid once <see cref="HasFinished"/> is <see langword="true"/>.</summary>
		public FeedbackUploadFinish Finish { get; private set; } = FeedbackUploadFinish.Failure;

		public bool HasFinished { get; private set; }

		/// <summary>
		/// Follows the coordinator's progress and finish, starts the send and completes when it has
		/// finished.
		/// </summary>
		public override System.Threading.Tasks.Task StartAsync()
		{
			completion = new TaskCompletionSource<bool>();
			uploads.ProgressChanged += OnProgressChanged;
			uploads.Finished += OnFinished;
			uploads.Start(take, resend);
			return completion.Task;
		}

		private void OnProgressChanged(object sender, double fraction)
		{
			// A fraction in 0..1 becomes a whole percentage, so 0.456 shows as 46.
			Progress = (int)Math.Round(fraction * 100d);
			// Keeps the current text when the coordinator has no status to show.
			Text = uploads.StatusText ?? Text;
		}

		private void OnFinished(object sender, FeedbackUploadFinishedEventArgs e)
		{
			Settle(e.Finish);
		}

		/// <summary>
		/// Unsubscribing first means a late progress or finish event cannot change the dialog after
		/// it settles; TrySetResult makes a second settle harmless.
		/// </summary>
		private void Settle(FeedbackUploadFinish finish)
		{
			uploads.ProgressChanged -= OnProgressChanged;
			uploads.Finished -= OnFinished;

			Finish = finish;
			HasFinished = true;
			completion.TrySetResult(true);
		}
	}
}

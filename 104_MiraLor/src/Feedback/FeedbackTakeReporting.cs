using Microsoft.Win32;
using QuareFen.Feedback;
using QuareFen.Localization.Resources;
using System;
using System.IO;
using System.Windows;

namespace MiraLor.Feedback
{
	/// <summary>
	/// The replies to how sending a take ended, and the dialog that saves its video.
	/// </summary>
	public static class FeedbackTakeReporting
	{
		/// <summary>
		/// The three buttons map to DefaultButton, MiddleButton and the last in that order of
		/// results; a null label leaves that button out.
		/// </summary>
		public delegate GaldeTixResult AskQuestion(
			string message, GaldeTixImage image, string firstButton, string secondButton, string thirdButton);

		/// <summary>Reports a successful send. A take that carries no video gets no option to save it.</summary>
		/// <returns><see langword="true"/> when the reply was to save the video.</returns>
		public static bool ReportSent(FeedbackSubmission take, AskQuestion ask)
		{
			if (!HasVideo(take))
			{
				// The reply is ignored since OK is the only button.
				ask(SharedStrings.RecordFeedbackSent, GaldeTixImage.Done,
					SharedStrings.GeneralDialog_OK, null, null);
				return false;
			}

			return Acknowledge(SharedStrings.RecordFeedbackSent, GaldeTixImage.Done, take, ask);
		}

		/// <summary>Reports a failed send. A take that carries no video gets no option to save it.</summary>
		/// <returns><see langword="true"/> when the reply was to save the video.</returns>
		public static bool ReportFailure(FeedbackSubmission take, AskQuestion ask, Action retry)
		{
			GaldeTixResult result = ask(
				SharedStrings.RecordFeedbackSendFailedMessage,
				GaldeTixImage.Exclamation,
				SharedStrings.RecordFeedbackRetrySending,
				SharedStrings.GeneralDialog_OK,
				HasVideo(take) ? SharedStrings.RecordFeedbackSaveVideo : null);

			// The first button is retry, so the save button is the third label but is read back as
			// MiddleButton, as in Acknowledge.
			if (result == GaldeTixResult.DefaultButton)
			{
				retry?.Invoke();
				return false;
			}

			if (result == GaldeTixResult.MiddleButton)
			{
				Save(take, ask);
				// True even when the save dialog was cancelled or the copy failed; it only records
				// the choice.
				return true;
			}

			return false;
		}

		/// <summary>Reports a cancelled send, which is only reported when the take carries a video.</summary>
		/// <returns><see langword="true"/> when the reply was to save the video.</returns>
		public static bool ReportCancelled(FeedbackSubmission take, AskQuestion ask)
		{
			// A cancel with no video shows no message at all.
			if (!HasVideo(take))
			{
				// No video and nothing to tell anyone of.
				return false;
			}

			return Acknowledge(
				SharedStrings.RecordFeedbackCancelledMessage, GaldeTixImage.Exclamation, take, ask);
		}

		/// <summary>
		/// A reply whose other button saves the take's video.
		/// </summary>
		private static bool Acknowledge(
			string message, GaldeTixImage image, FeedbackSubmission take, AskQuestion ask)
		{
			GaldeTixResult result = ask(
				message,
				image,
				SharedStrings.GeneralDialog_OK,
				null,
				SharedStrings.RecordFeedbackSaveVideo);

			// The null middle label means the save label holds the button that answers
			// MiddleButton.
			if (result != GaldeTixResult.MiddleButton)
			{
				return false;
			}

			Save(take, ask);
			return true;
		}

		private static bool HasVideo(FeedbackSubmission take)
		{
			// Takes the file's presence on disk, not just a set path, so a deleted video counts as
			// none.
			return take is not null && File.Exists(take.VideoPath);
		}

		/// <summary>
		/// Deletes a take's files, the document copy as well.
		/// </summary>
		public static void Delete(FeedbackSubmission take)
		{
			if (take is null)
			{
				return;
			}

			TryDelete(take.VideoPath);
			TryDelete(take.DocumentPath);
		}

		/// <summary>
		/// A file that is in use or denied is left behind without an error, so deletion is best
		/// effort.
		/// </summary>
		public static void TryDelete(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return;
			}

			try
			{
				File.Delete(path);
			}
			catch (IOException)
			{
				// In use; the file is left in place.
			}
			catch (UnauthorizedAccessException)
			{
			}
		}

		// A failed copy is reported with its error text.
		private static void Save(FeedbackSubmission take, AskQuestion ask)
		{
			string error = Save(take?.VideoPath);
			if (error != null)
			{
				ask(error, GaldeTixImage.Exclamation, SharedStrings.GeneralDialog_OK, null, null);
			}
		}

		/// <summary>
		/// Saves a take's video via the user's choice of location.
		/// </summary>
		/// <remarks>
		/// The default name is the take's own filename. <paramref name="owner"/> is the dialog's
		/// owner window, when there is one.
		/// </remarks>
		/// <returns>The error text of a failed copy; <see langword="null"/> otherwise, also when the user cancels the dialog.</returns>
		public static string Save(string videoPath, Window owner = null)
		{
			// A missing video returns null, the same as a cancelled dialog, so callers report
			// nothing.
			if (string.IsNullOrEmpty(videoPath) || !File.Exists(videoPath))
			{
				return null;
			}

			SaveFileDialog dialog = new SaveFileDialog
			{
				FileName = Path.GetFileName(videoPath),
				DefaultExt = ".mp4",
				Filter = SharedStrings.RecordFeedbackVideoFilter,
				OverwritePrompt = true,
			};

			// With no owner the dialog uses its default parent window.
			bool? result = owner is null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
			if (result != true)
			{
				return null;
			}

			return Copy(videoPath, dialog.FileName);
		}

		/// <summary>Copies <paramref name="videoPath"/> to <paramref name="destination"/>.</summary>
		/// <returns>The error text of a failed copy, otherwise <see langword="null"/>.</returns>
		public static string Copy(string videoPath, string destination)
		{
			try
			{
				// Overwrite is allowed since the dialog has already asked about replacing an
				// existing file.
				File.Copy(videoPath, destination, overwrite: true);
				return null;
			}
			catch (Exception exception)
			{
				// Any failure, including a bad path or a full disk, comes back as its message
				// instead of throwing.
				return exception.Message;
			}
		}
	}
}

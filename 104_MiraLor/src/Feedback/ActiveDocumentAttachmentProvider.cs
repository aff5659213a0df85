/*
 * Supplies the feedback flow with an Office window's document: the window pinned through
 * UseDocumentFrom or, until then, the main window's current data context, read again at each
 * access. CreateCopyAsync reports progress, asks that window for a copy in the target folder and
 * returns the copy's full path.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.ViewModels;
using QuareFen.Feedback;
using QuareFen.Localization.Resources;

namespace MiraLor.Feedback
{
	public class ActiveDocumentAttachmentProvider : IFeedbackAttachmentProvider
	{
		private OfficeWindowViewModel windowViewModel;

		private bool pinned;

		public bool HasDocument
		{
			get { return Window?.HasDocument ?? false; }
		}

		public string DocumentName
		{
			get { return Window?.DocumentName; }
		}

		public async Task<string> CreateCopyAsync(string targetFolder, IProgress<string> progress, CancellationToken token)
		{
			OfficeWindowViewModel window = Window;
			if (window is null)
			{
				return null;
			}

			progress?.Report(SharedStrings.RecordFeedbackPreparingDocument);
			FileInfo copy = await window.CreateDocumentCopyAsync(targetFolder, token).ConfigureAwait(true);
			return copy?.FullName;
		}

		public void UseDocumentFrom(object windowDataContext)
		{
			// Any non-null context pins, so a context that is not an OfficeWindowViewModel leaves
			// Window null instead of falling back to the main window.
			pinned = windowDataContext != null;
			windowViewModel = windowDataContext as OfficeWindowViewModel;
		}

		protected virtual OfficeWindowViewModel Window
		{
			get
			{
				if (!pinned)
				{
					return EldaNix.CurrentMSApp?.MainWindow?.DataContext as OfficeWindowViewModel;
				}

				return windowViewModel;
			}
		}
	}
}

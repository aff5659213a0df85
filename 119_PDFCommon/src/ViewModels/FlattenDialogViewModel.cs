/*
 * Backs the flatten dialog for the active PDF document. The constructor derives the suggested
 * output name and a file size, logging each failure instead of throwing, so FileName can stay
 * null. StartFlatten closes the dialog, turns on the document's flatten flag and starts a save-as.
 * If the save is cancelled or faults, it turns the flag back off.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.DialogServices.Parameters;
using MiraLor.Utils;
using Prism.Commands;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PDFCommon.ViewModels
{
	internal class FlattenDialogViewModel : DialogAware
	{
		private readonly ILogger logger;
		private readonly PdfDocumentViewModel pdfDocumentViewModel;

		private long fileSize = 0;
		private float progress;

		public string FileName { get; }

		public long FileSize
		{
			get { return this.fileSize; }
			private set { SetProperty(ref this.fileSize, value); }
		}

		public float Progress
		{
			get { return this.progress; }
			private set { SetProperty(ref this.progress, value); }
		}

		public ICommand StartFlattenCommand { get; }


		public FlattenDialogViewModel(ILogger logger)
		{
			this.logger = logger;
			this.pdfDocumentViewModel = PDFApplication.ActivePdfDocumentViewModel;

			try
			{
				this.FileName = GetFlattenedFileName();
			}
			catch (Exception ex)
			{
				logger.LogError("Error initializing FileName", ex);
			}

			try
			{
				// This writes the field directly, so the on-disk size raises no change event.
				// Nothing is bound yet during construction.
				this.fileSize = new FileInfo(this.pdfDocumentViewModel.LocalFilePath).Length;
				if (this.pdfDocumentViewModel.IsModified)
				{
#pragma warning disable VSTHRD003 // Avoid awaiting foreign Tasks. Warning added because this.FileSize is updated on a different thread.
					// For a modified document the on-disk length is out of date, so the size is
					// recomputed in the background. The result goes through the property setter,
					// so bindings refresh when it arrives.
					Task.Run(async () => this.FileSize = await this.pdfDocumentViewModel.Document.CalcSizeAsync(
						this.pdfDocumentViewModel.TempDir, CancellationToken.None)).Forget(this.logger);
#pragma warning restore VSTHRD003
				}

			}
			catch (Exception ex)
			{
				logger.LogError("Error initializing FileSize", ex);
			}

			this.StartFlattenCommand = new DelegateCommand(StartFlatten);
		}

		private void StartFlatten()
		{
            // The dialog closes first, so the save-as dialog opened below is not stacked on top of
            // it.
            this.RaiseRequestClose(null);

			// Create SaveAsDialogParameters to save the new file
			SaveAsDialogParameters parameters = new SaveAsDialogParameters(GetFlattenedFileName(), null, null);
			try
			{
				// The flag is turned on before the save task starts, so that save runs with
				// flattening enabled.
				PDFApplication.ActivePdfDocumentViewModel.SetFlatten(true);

				FileSaver fileSaver = new FileSaver(Application.Current.MainWindow as MiraLor.MSWindow);
				fileSaver.GetSaveTask(parameters)
				    .ContinueWith((task) =>
				    {
					    // The continuation runs on the captured UI context. Both cancel and fault
					    // undo the flag, and only a fault is also reported.
					    if (task.IsCanceled || task.IsFaulted)
					    {
						    PDFApplication.ActivePdfDocumentViewModel.SetFlatten(false);
					    }

					    if (task.IsFaulted)
					    {
						    PDFApplication.RethrowLocalizedError(task.Exception, true);
					    }
				    }, TaskScheduler.FromCurrentSynchronizationContext());
			}
			catch (Exception e)
			{
				// This catches only failures thrown while starting the save. Faults in the task
				// itself go through the continuation above.
				PDFApplication.HandleError(e, true);
			}
		}

		/// <summary>
		/// For example, "report.pdf" gives "report_flattened.pdf", and "notes" with no extension
		/// gives "notes_flattened".
		/// </summary>
		private static string GetFlattenedFileName()
		{
			var fileName = PDFApplication.ActivePdfDocumentViewModel.CurrentFile.FileName;
			var fileNameWithoutExt = Path.GetFileNameWithoutExtension(fileName);
			var ext = Path.GetExtension(fileName);
			return fileNameWithoutExt + "_flattened" + ext;
		}


    }
}

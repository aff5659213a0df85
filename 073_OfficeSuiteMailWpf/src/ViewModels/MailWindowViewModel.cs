/*
 * Sets up the office window shell for mail: it offers New but not PDF export, opens the backstage
 * on its "Info" page from the File menu, and creates MailOfficeDocumentViewModel documents.
 */
using System.Collections.Generic;
using MiraLor;
using MiraLor.ViewModels;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
	public class MailWindowViewModel : OfficeWindowViewModel
	{
		public MailWindowViewModel(IWindowViewModelParams windowViewModelParams)
			: base(windowViewModelParams)
		{
		}

		public override bool SupportsNew => true;
		public override bool SupportsExportToPDF => false;

		protected override void OpenFileMenu()
		{
			OnRequestShowBackStage("Info");
		}

		protected internal override string DriveRecentFilesApplicationName => string.Empty;

		protected override OfficeDocumentViewModel CreateDocumentViewModel(DocumentViewModelDependencies dependencies)
		{
			return new MailOfficeDocumentViewModel(dependencies);
		}

		public override string FileOpenExtensions()
		{
			// The filter uses the "description|patterns" format and offers only .bmp and .jpg
			// files.
			return "Image Files (*.bmp, *.jpg)|*.bmp;*.jpg";
		}

		protected internal override IEnumerable<string> SaveExtensions()
		{
			// Returns null, not an empty list, for the save extensions.
			return null;
		}
	}
}

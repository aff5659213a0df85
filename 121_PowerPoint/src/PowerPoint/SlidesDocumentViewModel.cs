using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using CommonServiceLocator;
using MiraLor;
using MiraLor.FileOpening;
using MiraLor.LockedFeatures;
using MiraLor.Controls.FileMenuWindow.Info;
using MiraLor.ViewModels;

namespace PowerPoint
{
    /// <summary>
    /// The presentations program's document on 104's OfficeDocumentViewModel, which keeps its file. Its presentation is
    /// the editor's view model (PowerPointViewModel, on the engine's PowerPointDocument), which the window's ribbon and
    /// slide area show: a new presentation, an opened one (an Apple iWork one converted first), a save, a save as and the export to PDF (a free user's with a watermark) go through the engine;
    /// the document is modified when the engine says so.
    /// </summary>
    public class SlidesDocumentViewModel : OfficeDocumentViewModel
    {
        public SlidesDocumentViewModel(DocumentViewModelDependencies dependencies) : base(dependencies)
        {
            Presentation = new PowerPointViewModel(() => ApplicationMode.ViewMode.IsViewMode || IsReadOnly, () => IsSaving, dependencies.EditCommandFactory);
            Presentation.DocumentChanged += (s, e) => IsModified = Presentation.IsModified;
        }

        /// <summary>The presentation that the window edits.</summary>
        public PowerPointViewModel Presentation { get; }

        protected override string NewFileFormat => "New Presentation {0}.pptx";

        public override void LoadDocumentProperties(BindingList<FileMenuInfoPropertyViewModel> properties) => LoadFileProperties(properties);

        protected override Task New(string tempFolder)
        {
            Presentation.New(tempFolder);
            return Task.CompletedTask;
        }

        /// <summary>
        /// A format the program converts (an Apple iWork presentation) goes through the registered converter first, which
        /// asks the user and the feature's lock; the engine opens the converted presentation.
        /// </summary>
        protected override async Task<string> OpenAsync(string filepath, string tempDir)
        {
            var converter = ServiceLocator.Current.GetInstance<IOpenFileConverter>();
            if (converter.NeedsConversion(filepath))
            {
                if (!converter.ConfirmConvertAndOpen(Path.GetFileName(filepath)))
                    throw new OperationCanceledException();
                filepath = await converter.ConvertAsync(filepath);
            }

            Presentation.Open(filepath, tempDir);
            return Path.GetExtension(filepath).ToLowerInvariant();
        }

        protected override Task<string> OpenTemplateAsync(string filePath, string tempDir) => OpenAsync(filePath, tempDir);

        protected override Task RecoverAsync(string filepath, string tempDir) => OpenAsync(filepath, tempDir);

        protected override Task<string> SaveAsAsync(string filepath, string fileType, string selectedSaveExtension = "")
        {
            Presentation.Save(filepath, fileType);
            return Task.FromResult(fileType);
        }

        protected override Task SaveCopyCoreAsync(string fileName, string fileType)
        {
            Presentation.Save(fileName, fileType);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The engine writes the PDF, with the watermark while Export To PDF is locked (a free user who went on from the
        /// locked-feature dialog "with watermark"), as the word processor's export does.
        /// </summary>
        protected override Task ExportToPdfAsync(string filepath)
        {
            Presentation.ExportToPdf(filepath, ServiceLocator.Current.GetInstance<IFeatureLocker>().ShouldLock("Export To PDF"));
            return Task.CompletedTask;
        }

        protected override Task ExportToPdfAsync(string filepath, object parameter) => ExportToPdfAsync(filepath);

        protected override void Close()
        {
            Presentation.Close();
        }
    }
}

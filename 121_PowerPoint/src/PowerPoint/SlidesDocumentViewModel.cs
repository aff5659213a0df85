using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using MiraLor;
using MiraLor.Controls.FileMenuWindow.Info;
using MiraLor.ViewModels;

namespace PowerPoint
{
    /// <summary>
    /// The presentations program's document on 104's OfficeDocumentViewModel, which keeps its file. The presentation
    /// engine's document (DocumentLibrary's PowerPointDocument) and the editor's view model (PowerPointViewModel) are in
    /// no part: a new presentation is an empty document, an opened one is kept as it is on disk (its type read from its
    /// extension), and a save writes that file again; a new presentation has nothing to write.
    /// </summary>
    public class SlidesDocumentViewModel : OfficeDocumentViewModel
    {
        public SlidesDocumentViewModel(DocumentViewModelDependencies dependencies) : base(dependencies)
        {
        }

        /// <summary>The properties of the presentation come from the engine's document: none here.</summary>
        public override void LoadDocumentProperties(BindingList<FileMenuInfoPropertyViewModel> properties)
        {
        }

        protected override Task New(string tempFolder) => Task.CompletedTask;

        protected override Task<string> OpenAsync(string filepath, string tempDir) => Task.FromResult(Path.GetExtension(filepath));

        protected override Task<string> OpenTemplateAsync(string filePath, string tempDir) => OpenAsync(filePath, tempDir);

        protected override Task RecoverAsync(string filepath, string tempDir) => OpenAsync(filepath, tempDir);

        protected override Task<string> SaveAsAsync(string filepath, string fileType, string selectedSaveExtension = "")
        {
            CopyDocumentTo(filepath);
            return Task.FromResult(fileType);
        }

        protected override Task SaveCopyCoreAsync(string fileName, string fileType)
        {
            CopyDocumentTo(fileName);
            return Task.CompletedTask;
        }

        protected override void Close()
        {
        }

        private void CopyDocumentTo(string filepath)
        {
            if (string.IsNullOrEmpty(LocalFilePath) || !File.Exists(LocalFilePath))
                throw new NotSupportedException("A new presentation is written by the presentation engine's document, which no part holds.");

            if (!string.Equals(Path.GetFullPath(LocalFilePath), Path.GetFullPath(filepath), StringComparison.OrdinalIgnoreCase))
                File.Copy(LocalFilePath, filepath, true);
        }
    }
}

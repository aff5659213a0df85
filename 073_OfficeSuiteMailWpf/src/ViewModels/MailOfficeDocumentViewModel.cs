/*
 * Fills in the document lifecycle members with bodies that do no work. New and SaveCopyCoreAsync
 * return an already completed task. Close and LoadDocumentProperties do nothing. The open,
 * recover, save-as and template methods return null instead of a task.
 */
using MiraLor;
using MiraLor.ViewModels;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailOfficeDocumentViewModel : OfficeDocumentViewModel
    {
        /// <summary>
        /// The dependencies go straight to the base class, and this type keeps no state of its own.
        /// </summary>
        public MailOfficeDocumentViewModel(DocumentViewModelDependencies dependencies) : base(dependencies)
        {
        }

        protected override void Close()
        {

        }

        protected override Task New(string tempFolder)
        {
            return Task.CompletedTask;
        }

        protected override Task<string> OpenAsync(string filepath, string tempDir)
        {
            return null;
        }

        protected override Task RecoverAsync(string filepath, string tempDir)
        {
            return null;
        }

        protected override Task<string> SaveAsAsync(string filepath, string fileType, string selectedSaveExtension)
        {
            return null;
        }

        public override void LoadDocumentProperties(System.ComponentModel.BindingList<FileMenuInfoPropertyViewModel> properties)
        {

        }

        protected override Task<string> OpenTemplateAsync(string filePath, string tempDir)
        {
            return null;
        }

        protected override Task SaveCopyCoreAsync(string fileName, string fileType)
        {
            return Task.CompletedTask;
        }
    }
}

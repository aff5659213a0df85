/*
 * Adds file embedding to the attachments side bar of a PagedDocument. The embed command is gated
 * twice: CanEmbed checks a permission bit on the document, and the public EmbedFileCommand wraps
 * the command in a premium-feature command. When it runs, Embed asks the user for a file, shows a
 * progress dialog that embeds it through EmbedFileOperationViewModel, awaits that operation, and
 * then deletes the selection storage.
 */
namespace PDFEditorApp.ViewModels
{
    using QuareFen;
    using QuareFen.Diagnostics;
    using MiraLor;
    using MiraLor.ViewModels;
    using PDF.Controls;
    using PDFCommon;
    using PDFCommon.Attachments;
    using PDFCommon.Utils;
    using PDFEditorApp.Utils;
    using Prism.Commands;
    using DelegateCommand = Prism.Commands.DelegateCommand;
    using System;
    using System.Windows;
    using System.Windows.Input;

    class PDFExtraAttachmentsSideBarViewModel : AttachmentsSideBarViewModel
    {
        /// <summary>
        /// Single-bit mask that CanEmbed tests against the document's effective permissions.
        /// </summary>
        private const long AttachmentsPermissionFlag = 0x20000000;

        private DelegateCommand embedFileCommand;
        private readonly PagedDocument document;
        public PDFExtraAttachmentsSideBarViewModel(PagedDocument document) : base(document)
        {
            embedFileCommand = new DelegateCommand(Embed, CanEmbed);

            this.document = document;
        }

        /// <summary>
        /// A new premium-feature wrapper is built on every get, but every wrapper shares the one
        /// embedFileCommand and its CanEmbed check.
        /// </summary>
        public override ICommand EmbedFileCommand => new MiraLor.Commands.PremiumFeatureCommand(embedFileCommand, "Attachments");

        private async void Embed()
        {
            var filterAllFiles = OfficeSuite.Localization.LocalizersRegistry.Localize("OpenFileDialogFilterAllFiles");
            FileDialogStore toSaveFileDialogStore = EldaNix.Current.LastUsedDocumentStore;
            FileStorage fileStorage = new SelectedFilesStorage();
            PDFExtraFileSelector fileSelector = new PDFExtraFileSelector(fileStorage, SelectFileFor.AttachFile, toSaveFileDialogStore, filterAllFiles);

            // If the user picks no file, nothing is embedded and the storage is not deleted.
            if (fileSelector.TryGetFilePath(out var selectedFilePath))
            {
                try
                {
                    ProgressDialog attachmentProgressDialog = new ProgressDialog(new EmbedFileOperationViewModel(document, selectedFilePath));

                    attachmentProgressDialog.ShowDialog();
                    // Awaiting the operation task brings an embed failure back here, so the catch
                    // below can report it.
                    await attachmentProgressDialog.GetOperationTask();
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    PDFApplication.HandleError(ex, true);
                }

                // Reached after a successful embed or after a reported error.
                fileStorage.Delete();
            }
        }

        private bool CanEmbed()
        {
            // Example: permissions 0x20000004 ANDed with the mask give 0x20000000, which equals
            // the mask, so embedding is allowed; 0x4 gives 0, so it is not. A null document also
            // disables the command.
            return document is not null &&
                ((long)document.EffectivePermissions & AttachmentsPermissionFlag) ==
                    AttachmentsPermissionFlag;
        }
    }
}

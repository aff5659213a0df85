/*
 * Supplies the text, icon and action for a banner about document restrictions. A signed document
 * gets a signature-status text and a command that expands the signatures view. An unsigned one
 * gets a generic restriction text and a command that asks for the owner password. Description,
 * IsSigned, Command and Icon are computed once in the constructor, so later status changes do not
 * update them. ShouldDisplay, by contrast, reads the document's permissions on every call.
 */
using MiraLor;
using MiraLor.Banderols.UI.RestrictionsInfoBanderol;
using MiraLor.Commands;
using MiraLor.Models;
using OfficeSuite.Localization;
using PDFApp;
using PDFCommon.Utils;
using Prism.Commands;
using System;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using PDF.Controls;
using PDF;
using Action = System.Action;
using DelegateCommand = Prism.Commands.DelegateCommand;

namespace PDFCommon.BanderolsHelpers
{
    public class RestrictionsInfoBanderolHelper
    {
        protected readonly PagedDocument document;

        public string Description { get; }
        
        public bool IsSigned { get; }

        /// <summary>
        /// The banner is hidden only when the permissions value, read as a long, equals -1.
        /// </summary>
        public bool ShouldDisplay => !((long)document.Permissions == -1L);

        public ICommand Command { get; }

        public BitmapImage Icon { get; }

        public RestrictionsInfoBanderolHelper(PagedDocument document)
        {
            this.document = document;
            this.Description = this.GetDescription();
            this.IsSigned = document.IsSigned;
            this.Command = this.GetCommand();
            this.Icon = this.GetIcon();
        }

        protected virtual void ExpandSignaturesView() => PDFApplication.ActivePdfDocumentViewModel.IsDigitalSignaturesViewExpanded = true;
        /// <summary>
        /// The expand command is enabled for a signed document only while the signatures view is
        /// collapsed.
        /// </summary>
        protected virtual bool CanExecuteCommand() => !this.document.IsSigned || !PDFApplication.ActivePdfDocumentViewModel.IsDigitalSignaturesViewExpanded;
        
        private string GetDescription()
        {
            string description = string.Empty;
            if (this.document.IsSigned)
            {
                // Each known status maps to a localized text. Any other status falls back to an
                // unlocalized English sentence that includes the status name.
                switch (this.document.SignaturesStatus)
                {
                    case SignatureStatus.NotVerified:
                        description = LocalizersRegistry.Localize("DigitalSignatures_status_description_NotValidated");
                        break;
                    case SignatureStatus.Valid:
                        description = LocalizersRegistry.Localize("DigitalSignatures_status_description_Valid");
                        break;
                    case SignatureStatus.NotValid:
                        description = LocalizersRegistry.Localize("DigitalSignatures_status_description_Invalid");
                        break;
                    case SignatureStatus.UnCertified:
                        description = LocalizersRegistry.Localize("DigitalSignatures_status_description_NotTrusted");
                        break;
                    default:
                        description = string.Format("The document contains digital signatures [{0}]", this.document.SignaturesStatus);
                        break;
                }
            }
            else
                description = LocalizersRegistry.Localize("RestrictionText");
            return description;
        }

        private BitmapImage GetIcon()
        {
            // Chosen from SignaturesStatus whether or not the document is signed. NotVerified,
            // UnCertified and any other status get the unknown-signature icon.
            switch (this.document.SignaturesStatus)
            {
                case SignatureStatus.Valid:
                    return DpiAwareImageTools.LoadImage("ValidSignature", "png");
                case SignatureStatus.NotValid:
                    return DpiAwareImageTools.LoadImage("InvalidSignature", "png");
                case SignatureStatus.NotSigned:
                    return DpiAwareImageTools.LoadImage("UnsignedSignatureField", "png");
                default:
                    return DpiAwareImageTools.LoadImage("UnknownSignature", "png");
            }
        }

        private ICommand GetCommand()
        {
            DelegateCommand delegateCommand;
            if (this.document.IsSigned)
            {
                // The signed case gets a CanExecute check; the password command has none and is
                // always enabled.
                delegateCommand = new DelegateCommand(new Action(this.ExpandSignaturesView), new Func<bool>(this.CanExecuteCommand));
            }
            else
            {
                delegateCommand = new DelegateCommand(new Action(this.EnterOwnerPassword));
            }
            return delegateCommand;
        }

        private void EnterOwnerPassword()
        {
            // Keeps prompting until the user closes the dialog without confirming, or until a
            // password lifts the restrictions.
            while (true)
            {
                string fileName = PDFApplication.ActivePdfDocumentViewModel.CurrentFile.FileName;
                PasswordBetaDialog passwordBetaDialog = new PasswordBetaDialog(false)
                {
                    PasswordLabel = PDFCommon.Utils.Utils.CreateOwnerPasswordDescription(fileName)
                };
                passwordBetaDialog.ShowDialog();
                bool? dialogResult = passwordBetaDialog.DialogResult;
                // Together these checks are equivalent to DialogResult == true.
                if (dialogResult.GetValueOrDefault() == true && dialogResult.HasValue)
                {
                    try
                    {
                        this.document.Document.SetPassword(passwordBetaDialog.UserPassword);
                        // The password counts as accepted only if the permissions now make
                        // ShouldDisplay false. The banner is then removed and the loop ends.
                        if (!this.ShouldDisplay)
                        {
                            PDFApplication.WindowViewModel.BanderolsViewModel.RemoveBanderol<RestrictionsInfoBanderolViewModel>();
                            break;
                        }
                    }
                    catch (PDF.Error)
                    {
                    }
                    // Reached both when SetPassword throws PDF.Error and when it succeeds but
                    // restrictions remain. Either way the user sees the wrong-password message and
                    // is asked again.
                    GaldeTix.Show(LocalizersRegistry.Localize("RemoveProtectionDialog_WrongPassword"), LocalizersRegistry.Localize("RemoveProtectionDialog_Title"), GaldeTixButton.OK, GaldeTixImage.Exclamation, null);
                    continue;
                }
                // A cancelled or closed dialog ends the loop without changing anything.
                break;
            }
        }
    }
}

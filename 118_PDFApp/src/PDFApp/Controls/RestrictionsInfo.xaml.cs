/*
 * Shows an information panel when a bound document's permissions lack any bit of a fixed mask. Its
 * text and action depend on whether the document is signed. For a signed document, the description
 * and icon follow Document.SignaturesStatus and the button sets IsSignaturesPanelExpanded. For an
 * unsigned one, the button repeats a password prompt until Document.SetPassword accepts the entry
 * or the user cancels. Document keeps a PropertyChanged subscription on the current document only,
 * so a change of SignaturesStatus refreshes the panel.
 */
using MiraLor;
using OfficeSuite.Localization;
using PDF;
using PDF.Controls;
using PDFApp.Converters;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace PDFApp.Controls
{
    public partial class RestrictionsInfo: UserControl
    {
        public static readonly DependencyProperty DocumentProperty =
            DependencyProperty.Register("Document", typeof(PagedDocument), typeof(RestrictionsInfo),
                new PropertyMetadata(null, OnDocumentChanged));

        public static readonly DependencyProperty IsSignaturesPanelExpandedProperty =
            DependencyProperty.Register("IsSignaturesPanelExpanded", typeof(bool), typeof(RestrictionsInfo),
                new PropertyMetadata(false, OnIsSignaturesPanelExpandedChaned));
    
        /// <summary>
        /// Runs with Document still null, which collapses the control until a document is bound.
        /// </summary>
        public RestrictionsInfo()
        {
            InitializeComponent();
            UpdateRestrictionsInfo();
        }

        /// <summary>
        /// Reads and writes the TextBlock directly, so it holds whatever text
        /// UpdateRestrictionsInfo last set.
        /// </summary>
        public string Description
        {
            get { return TextBlock.Text; }
            private set { TextBlock.Text = value; }
        }

        public PagedDocument Document
        {
            get { return (PagedDocument) GetValue(DocumentProperty); }
            set { SetValue(DocumentProperty, value); }
        }

        public bool IsSignaturesPanelExpanded
        {
            get { return (bool)GetValue(IsSignaturesPanelExpandedProperty); }
            set { SetValue(IsSignaturesPanelExpandedProperty, value); }
        }
        
        /// <summary>
        /// Moves the PropertyChanged handler from the old document to the new one, so a replaced
        /// document stops refreshing this control, then recomputes the panel.
        /// </summary>
        static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var restrictionsInfo = (RestrictionsInfo)d;
            var document = e.OldValue as PagedDocument;

            if (document != null)
            {
                document.PropertyChanged -= restrictionsInfo.OnDocumentPropertyChanged;
            }

            document = e.NewValue as PagedDocument;

            if (document != null)
            {
                document.PropertyChanged += restrictionsInfo.OnDocumentPropertyChanged;
            }

            restrictionsInfo.UpdateRestrictionsInfo();
        }

        void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SignaturesStatus")
            {
                UpdateRestrictionsInfo();
            }
        }

        /// <summary>
        /// Disables the button when there is no document, or when the document is signed and the
        /// panel is already expanded. Runs only on changes of IsSignaturesPanelExpanded.
        /// </summary>
        static void OnIsSignaturesPanelExpandedChaned(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var restrictionsInfo = (RestrictionsInfo) d;

            restrictionsInfo.ActionButton.IsEnabled = (restrictionsInfo.Document != null) &&
                !(restrictionsInfo.Document.IsSigned && restrictionsInfo.IsSignaturesPanelExpanded);
        }

        /// <summary>
        /// Each pass shows a new dialog. A null or false DialogResult leaves the loop. An Error
        /// from SetPassword shows a wrong-password warning and asks again. Success refreshes the
        /// panel and exits.
        /// </summary>
        void EnterOwnerPassword()
        {
            while (true)
            {
                var passwordDialog = new PasswordBetaDialog();
                passwordDialog.PasswordLabel = LocalizersRegistry.Localize("EnterOwnerPassword");
                passwordDialog.ShowDialog();

                if (!(passwordDialog.DialogResult ?? false))
                {
                    break;
                }
                
                try
                {
                    Document.SetPassword(passwordDialog.UserPassword);
                }
                catch (Error)
                {
                    GaldeTix.Show(
                        LocalizersRegistry.Localize("RemoveProtectionDialog_WrongPassword"),
                        LocalizersRegistry.Localize("RemoveProtectionDialog_Title"),
                        GaldeTixButton.OK,
                        GaldeTixImage.Warning);
                    continue;
                }

                // Recomputed after a successful SetPassword, so the panel collapses if the
                // document's permissions now contain every bit of the mask.
                UpdateRestrictionsInfo();
                break;
            }
        }

        void UpdateRestrictionsInfo()
        {
            // unchecked lets this value, whose top bit is set, convert even if Permissions has a
            // signed underlying type.
            const Permissions hasDocumentPermissions = unchecked((Permissions)0x82800802);

            // Shows the panel only when a document is bound and at least one mask bit is missing
            // from its permissions. Permissions equal to the mask, or the mask plus any other
            // bits, hide it.
            bool showRestrictionsInfoPanel =
                (Document != null)
                && ((Document.Permissions & hasDocumentPermissions) != hasDocumentPermissions);

            if (showRestrictionsInfoPanel)
            {
                if (Document.IsSigned)
                {
                    // Statuses not listed fall to the default branch, which shows unlocalized text
                    // containing the status name. The icon is still loaded for whatever status is
                    // current.
                    switch (Document.SignaturesStatus)
                    {
                        case SignatureStatus.NotValidated:
                            Description = LocalizersRegistry.Localize("DigitalSignatures_status_description_NotValidated");
                            break;
                        case SignatureStatus.Valid:
                            Description = LocalizersRegistry.Localize("DigitalSignatures_status_description_Valid");
                            break;
                        case SignatureStatus.Invalid:
                            Description = LocalizersRegistry.Localize("DigitalSignatures_status_description_Invalid");
                            break;
                        case SignatureStatus.NotTrusted:
                            Description = LocalizersRegistry.Localize("DigitalSignatures_status_description_NotTrusted");
                            break;
                        default:
                            Description = $"The document contains digital signatures [{Document.SignaturesStatus}]";
                            break;
                    }
                    Icon.Source = SignatureStatusToImageSourceConverter.LoadImage(Document.SignaturesStatus);
                    Icon.Visibility = Visibility.Visible;
                    ActionButton.Content = LocalizersRegistry.Localize("DigitalSignatures_show_panel");
                }
                else 
                {
                    // A restricted document without signatures gets no icon and offers password
                    // entry instead.
                    Icon.Visibility = Visibility.Collapsed;
                    ActionButton.Content = LocalizersRegistry.Localize("EnterPasswordText");
                    Description = LocalizersRegistry.Localize("RestrictionText");
                }
                Visibility = Visibility.Visible;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Hides the panel only until the next UpdateRestrictionsInfo, which resets Visibility from
        /// the document's state, for example after a SignaturesStatus or Document change.
        /// </summary>
        void OnClose(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }

        void OnActionButtonClick(object sender, RoutedEventArgs e)
        {
            // Uses the same IsSigned test as UpdateRestrictionsInfo, so the action matches the
            // label the button was given.
            if (Document.IsSigned)
            {
                IsSignaturesPanelExpanded = true;
            }
            else
            {
                EnterOwnerPassword();
            }
        }
    }
}

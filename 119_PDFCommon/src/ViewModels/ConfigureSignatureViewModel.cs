/*
 * Lets the user pick a signing certificate for a PDF signature field, then builds the field's
 * visible appearance and hands the signing parameters to the document view model. On construction
 * it gathers certificates from the current-user and local-machine personal stores, keeping only
 * those with a usable RSA or DSA private key whose key usages permit signing. It preselects the
 * first one, which also fills in a default signature text. The sign command draws the signer name
 * and that text into the widget's layout, optionally sets locking permissions, passes everything
 * on and closes the dialog. The import command opens a chosen .pfx/.p12 file with its associated
 * program and reloads the list when that process exits.
 */
using PDF;
using PDF.Controls.Annotations;
using QuareFen.Logging;
using Prism.Commands;
using Prism.Mvvm;
using QuareFen.Framework.Wpf.DialogService;
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Input;
using Microsoft.Win32;
using OfficeSuite;
using OfficeSuite.Localization;

namespace PDFCommon.ViewModels
{
    /// <summary>
    /// Dialog view model whose DialogResult setter requests the dialog to close: false from Cancel,
    /// true after Sign.
    /// </summary>
    public class ConfigureSignatureViewModel : DialogAware
    {
        X509Certificate2 selectedSertificate;
        bool shouldLockAfterSigning;
        bool? dialogResult;
        SignatureWidget widget;

        PdfDocumentViewModel pdfdocumentViewModel;

        DelegateCommand signCommand;
        DelegateCommand cancelCommand;
        DelegateCommand refreshListCommand;
        DelegateCommand importCommand;
        DelegateCommand infoCommand;

        X509Certificate2Collection certificates;

        string signatureText;

        /// <summary>
        /// Only the document view model is null-checked; the widget is stored as given and used
        /// later by Sign.
        /// </summary>
        public ConfigureSignatureViewModel(SignatureWidget widget, PdfDocumentViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("PDFDocumentVieModel can not be null!");
            }

            this.pdfdocumentViewModel = viewModel;

            // Commands must exist before SelectedCertificate is assigned below, because its setter
            // calls signCommand.RaiseCanExecuteChanged.
            this.InitCommands();
            this.widget = widget;

            this.Certificates = this.LoadCertificates();
            if (this.Certificates != null && this.Certificates.Count > 0)
            {
                // Assigning through the property also generates the default SignatureText for this
                // certificate.
                this.SelectedCertificate = this.Certificates[0];
            }
        }

        public X509Certificate2Collection Certificates
        {
            get
            {
                return this.certificates;
            }

            set
            {
                this.SetProperty(ref this.certificates, value);
                // HasCertificates is computed from this collection, so bindings to it are
                // refreshed here.
                this.RaisePropertyChanged("HasCertificates");
            }
        }

        public X509Certificate2 SelectedCertificate
        {
            get
            {
                return this.selectedSertificate;
            }

            set
            {
                this.SetProperty(ref this.selectedSertificate, value);
                // Sign is enabled only while a certificate is selected, so the command's state is
                // re-evaluated on every change.
                signCommand.RaiseCanExecuteChanged();

                //Creating a default signature text

                if (value != null)
                {     
                    string template = LocalizersRegistry.Localize("SignatureWidget_SignerInfo");
                    DateTime now = DateTime.Now;
                    // The offset is taken from the current UTC instant, so it follows daylight
                    // saving at the time of signing.
                    TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);

                    // Only positive offsets get an explicit "+"; negative hours carry their own
                    // "-" from the 00 format, and minutes are made absolute so they are not signed
                    // twice. Example: +5:30 gives "+05:30", -3:30 gives "-03:30", zero gives
                    // "00:00".
                    string time = String.Format("{0}{1:00}:{2:00}", offset.TotalMinutes > 0 ? "+" : String.Empty, offset.Hours, Math.Abs(offset.Minutes));
                    string date = now.ToShortDateString() + " " + now.ToShortTimeString() + " " + time;

                    // The localized template receives the certificate's simple name as {0} and the
                    // date string as {1}, overwriting any text the user had typed.
                    SignatureText = String.Format(template, SelectedCertificate.GetNameInfo(X509NameType.SimpleName, false), date);
                }
            }
        }

        public bool ShouldLockAfterSigning
        {
            get
            {
                return this.shouldLockAfterSigning;
            }

            set
            {
                this.SetProperty(ref this.shouldLockAfterSigning, value);
            }
        }

        public bool HasCertificates
        {
            get
            {
                return this.Certificates != null && this.Certificates.Count > 0;
            }
        }

        public bool? DialogResult
        {
            get
            {
                return this.dialogResult;
            }

            private set
            {
                this.SetProperty(ref this.dialogResult, value);
                // Every assignment asks the host to close the dialog, including a repeated value.
                this.RaiseRequestClose();
            }
        }

        public string SignatureText
        {
            get { return this.signatureText; }
            set { SetProperty(ref signatureText, value); }
        }

        public ICommand SignCommand
        {
            get
            {
                return this.signCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return this.cancelCommand;
            }
        }

        public ICommand RefreshListCommand
        {
            get { return this.refreshListCommand; }
        }

        public ICommand ImportCommand
        {
            get
            {
                return this.importCommand;
            }
        }

        public ICommand InfoCommand
        {
            get { return this.infoCommand; }
        }

        private void InitCommands()
        {
            this.signCommand = new DelegateCommand(Sign, CanSign);
            this.cancelCommand = new DelegateCommand(() =>
            {
                this.DialogResult = false;
            });

            this.refreshListCommand = new DelegateCommand(ReloadCertificates);

            this.importCommand = new DelegateCommand(Import);

            this.infoCommand = new DelegateCommand(ShowInfo);
        }

        private void ShowInfo()
        {
            if (this.SelectedCertificate != null)
                X509Certificate2UI.DisplayCertificate(this.SelectedCertificate);
        }

        private void Import()
        {
            OpenFileDialog fdlg = new OpenFileDialog() { Filter = "Digital ID files | *.pfx;*.p12" };

            bool? userOK = fdlg.ShowDialog();
            if (userOK == true)
            {
                try
                {
                    // The file is opened with whatever program is associated with it; this view
                    // model does not read the file itself.
                    Process p = Process.Start(fdlg.FileName);
                    p.EnableRaisingEvents = true;
                    // The list is reloaded only once that external process exits, so certificates
                    // it installs show up afterwards.
                    p.Exited += P_Exited;
                }
                catch
                {
                    Log.WriteRelease("Certificates", string.Format("Importation of a {0} failed", fdlg.FileName));
                }
            }
        }

        void P_Exited(object sender, EventArgs e)
        {
            (sender as Process).Exited -= this.P_Exited;
            ReloadCertificates();
        }

        private void ReloadCertificates()
        {
            this.Certificates = this.LoadCertificates();
            // The selection is not reassigned; the notification only lets bindings re-match it
            // against the new collection.
            this.RaisePropertyChanged("SelectedCertificate");
        }

        private bool CanSign()
        {
            return this.SelectedCertificate != null;
        }

        private void Sign()
        {
            // The appearance stream is written before the signing info is read and passed on; if
            // the layout has no area it is skipped, but signing still proceeds.
            this.ImportSignatureIntoPDF();

            SigningInfo info = this.widget.LoadSigningInfo();
            if (this.ShouldLockAfterSigning == true)
            {
                // Locking forbids all further changes and locks all fields after signing.
                info.MDPAccessPermissions = MDPAccessPermissions.AllForbidden;
                info.LockAction = FieldsLockAction.All;
            }

            this.pdfdocumentViewModel.SetSigningParams(this.SelectedCertificate, false, info, widget);
            this.DialogResult = true;
        }

        /// <summary>
        /// Fits text into a width × height box: sizes it at font size 1, picks a line count,
        /// inserts line breaks, then scales the font.
        /// </summary>
        static void FormatText(VariableTextBlock textBlock, double width, double height)
        {
            textBlock.Format(0, textBlock.ContentLength, new RichTextStyle() { FontSize = 1 });

            double targetHeight = textBlock.BoundingBox.Height;
            int lines = 1;
            // Splitting into n lines divides the text width by n and multiplies its height by n,
            // so the aspect ratio drops by n². Example: a 20×1 block for a 4×2 box (ratio 2) gives
            // 20, 5, 2.22 for 1–3 lines and 1.25 for 4, so 4 lines.
            while ((textBlock.BoundingBox.Width / textBlock.BoundingBox.Height) / lines / lines > width / height)
                lines++;

            int soft;
            int hardStart = 0;
            int nextHard;
            int nextSoft;
            for (soft = 1; soft < lines; soft++)
            {
                // Break positions are evenly spaced by character count, e.g. 40 characters on 4
                // lines try positions 10, 20 and 30.
                int hard = textBlock.ContentLength * soft / lines;
                if (textBlock.GetWordBoundaries(hard, out nextHard,out nextSoft)) // hard break is on a word
                {
                    // Inside a word, the space just before nextHard becomes a newline, and only if
                    // it lies past the previous break.
                    if ((nextHard > hardStart) && (textBlock.Extract(nextHard - 1, 1) == " "))
                    {
                        textBlock.Replace(nextHard - 1, 1, "\n");
                        hardStart = nextHard;
                    }
                }
                else // hard break is on a blank or punctuation
                {
                    // Otherwise the character at the position itself is replaced by the newline.
                    textBlock.Replace(hard, 1, "\n");
                    hardStart = hard;
                }
            }
            // Font size 1 scaled by factor fills the width; if that would overflow the height, the
            // height decides instead.
            double factor = width / textBlock.BoundingBox.Width;
            if (textBlock.BoundingBox.Height * factor > height)
                factor = height / textBlock.BoundingBox.Height;
            textBlock.Format(0, textBlock.ContentLength, new RichTextStyle() { FontSize = factor });
        }

        static void SetText(FormLayoutRoot layout, Rect rect, string text)
        {
            RichTextStyle defaultStyle = new RichTextStyle()
            {
                FontSize = 1,
                FontFamily = "Arial",
            };
            VariableTextBlock textBlock = layout.AddTextBlock(defaultStyle);
            textBlock.Replace(0, textBlock.ContentLength, text);
            FormatText(textBlock, rect.Width, rect.Height);

            // Centres the fitted block horizontally and vertically in rect by translating it.
            double dx = rect.Left + (rect.Width - textBlock.BoundingBox.Width) / 2;
            double dy = rect.Top - textBlock.BoundingBox.Top - (rect.Height - textBlock.BoundingBox.Height) / 2;
            layout.Transform(textBlock, new Matrix(1, 0, 0, 1, dx, dy));
        }

        private void ImportSignatureIntoPDF()
        {
            var name = SelectedCertificate.GetNameInfo(X509NameType.SimpleName, false);
            var layout = widget.CreateLayout();

            var width = layout.BoundingBox.Width;
            // A layout with no area gets no appearance at all.
            if (width <= 0)
                return;

            var height = layout.BoundingBox.Height;
            if (height <= 0)
                return;

            if (!string.IsNullOrWhiteSpace(SignatureText))
            {
                double x = 0;
                double y = 0;
                // The name takes one half and the signature text the other, with a 2-unit gap on
                // each side of the split. Example: 200×50 gives x = 102 and width = 96, so the
                // name is drawn with (0, 0, 96, 50) and the text with (102, 0, 198, 50).
                if (width > height) // horizontal bounds, aka widget mode
                {
                    x = (width / 2) + 2;
                    width = (width / 2) - 4;
                }else //vertical, normally in library mode
                {
                    // Example: 50×200 gives y = 102 and height = 96, so the name is drawn with (0,
                    // 102, 50, 198) and the text with (0, 0, 50, 96).
                    y = (height / 2) + 2;
                    height = (height / 2) - 4;
                }

                SetText(layout, new Rect(0, y, width, y + height), name);
                SetText(layout, new Rect(x, 0, x + width, height), SignatureText);
            }
            else
            {
                // Without signature text the name fills the whole area.
                SetText(layout, new Rect(0, 0, width, height), name);
            }

            // The committed layout's object id becomes the widget's appearance.
            var objectId = layout.Commit();
            widget.SetAppearanceStream(objectId);
        }
        

        private X509Certificate2Collection LoadCertificates()
        {
            X509Certificate2Collection Signables = new X509Certificate2Collection();
            // The current-user store is read first, so a certificate also found in the machine
            // store is kept only once.
            this.LoadCertificates(StoreLocation.CurrentUser, Signables);
            this.LoadCertificates(StoreLocation.LocalMachine, Signables);

            return Signables;
        }

        private void LoadCertificates(StoreLocation location, X509Certificate2Collection collection)
        {
            using (X509Store store = new X509Store(StoreName.My, location))
            {
                // Only an already existing personal store is opened; none is created.
                store.Open(OpenFlags.OpenExistingOnly);

                foreach (X509Certificate2 certificate in store.Certificates)
                {
                    if (certificate.HasPrivateKey)
                    {
                        bool hasPrivateKey = false;
                        try
                        {
                            // An exception while reading the key is treated the same as having no
                            // key.
                            hasPrivateKey = certificate.GetRSAPrivateKey() != null;
                        }
                        catch
                        {
                        }

                        if (!hasPrivateKey)
                        {
                            try
                            {
                                // A certificate is kept only if an RSA or, failing that, a DSA
                                // private key can be obtained.
                                if (certificate.GetDSAPrivateKey() == null)
                                    continue;
                            }
                            catch
                            {
                                continue;
                            }
                        }

                        //don't add duplicates!
                        bool addIt = false;
                        foreach (X509Certificate2 alreadyIn in collection)
                        {
                            if (alreadyIn.Equals(certificate))
                            {
                                // addIt is set when an equal certificate is already in the
                                // collection, and the certificate is then skipped.
                                addIt = true;
                                break;
                            }
                        }

                        if (addIt || !CheckIsSignables(certificate))
                            continue;
                        else
                            collection.Add(certificate);
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the certificate may be used for signing documents.
        /// </summary>
        /// <param name="certificate">The candidate for signing.</param>
        /// <returns></returns>
        public static bool CheckIsSignables(X509Certificate2 certificate)
        {
            //Very old certificates don't have the field for extensions.
            if (certificate.Version < 3)
                return true;

            //Check whether the cert has a key usage that allows us to sign documents
            bool keyUsageExists = false;
            // Any key-usage extension must include DigitalSignature or NonRepudiation; with no
            // such extension the key usage does not restrict signing.
            bool canSign = false;
            foreach (X509KeyUsageExtension extension in certificate.Extensions.OfType<X509KeyUsageExtension>())
            {
                keyUsageExists = true;
                if (extension.KeyUsages.HasFlag(X509KeyUsageFlags.DigitalSignature) || extension.KeyUsages.HasFlag(X509KeyUsageFlags.NonRepudiation))
                {
                    canSign = true;
                    break;
                }
            }

            if (keyUsageExists && !canSign)
            {
                return false;
            }

            // Check whether the cert has an extended key usage that allows us to sign documents
            // We only use a preset list.
            string[] EnhancedSocialUsageRequiredIDs = {"1.3.6.1.5.5.7.3.3" /* Code Signing */,
                            "1.3.6.1.5.5.7.3.4" /* Email Protection */,
                            "2.5.29.37.0" /* Any EKU */,
                            "1.2.840.113583.1.1.5" /* Adobe Authentic Documents Trust */,
                };

            // eleventhHour records that at least one enhanced key usage extension exists; once one
            // exists, the certificate must list one of the OIDs above.
            bool eleventhHour = false;
            foreach (X509EnhancedKeyUsageExtension x509Ext in certificate.Extensions.OfType<X509EnhancedKeyUsageExtension>())
            {
                eleventhHour = true;
                foreach (var oid in x509Ext.EnhancedKeyUsages)
                {
                    if (EnhancedSocialUsageRequiredIDs.Contains(oid.Value))
                        return true;
                }
            }

            //if there is no flags on this then we can sign it.
            return !eleventhHour;
        }
    }
}

/*
 * Backs a WPF dialog where the user picks a certificate from the Windows stores and a signature
 * style, then draws the chosen graphic, caption text and optional watermark into a signature
 * widget's appearance and passes the signing parameters to the document view model. The
 * constructor starts opening the watermark PDF, restores saved text options, fills the style list
 * and preselects the first certificate. Sign builds the appearance first, then sets the signing
 * info, saves the options and closes with a positive result. Certificates are filtered for a
 * usable private key and signing key usages. OnDialogClosed closes the watermark document and
 * deletes its temporary file.
 */
using QuareFen.Framework.Wpf.DialogService;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;
using Microsoft.Win32;
using QuareFen.Logging;
using QuareFen.Utils;
using OfficeSuite.Localization;
using PDF;
using PDF.Controls;
using PDF.Controls.Annotations;
using PDF.Controls.Packaging;
using PDFCommon.DialogServices.Results;
using PDFCommon.Dialogs;
using PDFCommon.Utils;

// Fully qualify this to avoid conflict since it now exists in .NET (6+) too.
using Point = PDF.Point;
using Rect = PDF.Rect;
using Matrix = PDF.Matrix;

namespace PDFCommon.ViewModels
{
    /// <summary>
    /// Dialog view model that is always bound to one document view model and one signature widget;
    /// the widget's appearance stream is overwritten only when signing.
    /// </summary>
    public class ConfigureSignatureViewModel : DialogAware
    {
        /// <summary>
        /// Backing field for SelectedCertificate; its setter refreshes the sign command and the
        /// caption text.
        /// </summary>
        private X509Certificate2 selectedSertificate;
        private bool shouldLockAfterSigning;
        /// <summary>
        /// Signature field whose appearance is rebuilt and whose signing info is passed on when
        /// signing.
        /// </summary>
        private SignatureWidget widget;
        /// <summary>
        /// True from construction until the first ConfigureSignaturesList run finishes, so that run
        /// selects the saved style id instead of the current selection.
        /// </summary>
        private bool isInitializing;
        private PdfDocumentViewModel pdfdocumentViewModel;
        private DelegateCommand signCommand;
        private DelegateCommand cancelCommand;
        private DelegateCommand refreshListCommand;
        private DelegateCommand importCommand;
        private DelegateCommand infoCommand;
        private DelegateCommand createSignatureCommand;
        private X509Certificate2Collection certificates;
        private bool isNameIncluded;
        private bool isDateIncluded;
        private bool areLabelsIncluded;
        private bool isDNIncluded;
        private bool isWatermarkIncluded;
        private bool isPDFVersionIncluded;
        private DrawingsStorageItem selectedSignature;
        private ICommand configureSignaturesListCommand;
        private IEnumerable<DrawingsStorageItem> signatures;
        /// <summary>
        /// Started in the constructor so the watermark PDF opens while the dialog is shown; null
        /// when the embedded resource is missing.
        /// </summary>
        private Task<PagedDocument> openLogoFileTask;
        /// <summary>
        /// Temporary copy of the watermark PDF, deleted in OnDialogClosed.
        /// </summary>
        private string logoTempFilePath;
        /// <summary>
        /// Set when the watermark page is first requested; holds the document that owns the opened
        /// page.
        /// </summary>
        private PagedDocument watermarkDocument;

        /// <summary>
        /// Id of the fixed list entry that renders the signer name as text in place of a drawing.
        /// </summary>
        private readonly string defaultStyleKey = "DefaultStyleKey"; // Internal - no need for localization
        /// <summary>
        /// Id of the fixed list entry that renders no graphic, so the caption text takes the
        /// graphic's area.
        /// </summary>
        private readonly string withoutGraphicKey = "WithoutGraphicKey"; // Internal - no need for localization

        public ConfigureSignatureViewModel(SignatureWidget widget, PdfDocumentViewModel viewModel)
        {
            // Checked first because the commands and the signature list rely on the document view
            // model.
            if (viewModel == null)
            {
                throw new ArgumentNullException("PDFDocumentVieModel can not be null!");
            }

            // Opening starts before anything else so it can overlap with loading the list and the
            // certificate stores.
            this.openLogoFileTask = this.OpenLogoFileAsync();
            this.pdfdocumentViewModel = viewModel;

            // Must run before any setter below, since SelectedCertificate and SelectedSignature
            // raise CanExecuteChanged on these commands.
            InitCommands();

            this.widget = widget;
            // Set before the list is configured so the saved style id is used for the first
            // selection.
            this.isInitializing = true;
            this.InitSignatureTextProperties();

            this.SignatureViewModel = this.pdfdocumentViewModel.SignatureViewModel;

            // ConfigureSignaturesList is async; only its part before the first await runs here,
            // and the selection is made after the signatures are collected.
            this.ConfigureSignaturesListCommand.Execute(null);

            Certificates = LoadCertificates();

            if (Certificates != null && Certificates.Count > 0)
            {
                // The first certificate found, from the current user's store before the machine
                // store, becomes the default choice.
                SelectedCertificate = Certificates[0];
            }
        }

        public override void OnDialogClosed()
        {
            base.OnDialogClosed();

            // Reading Result blocks until opening has finished; a faulted open surfaces as
            // AggregateException and is only logged.
            if (this.openLogoFileTask != null)
            {
                try
                {
                    this.openLogoFileTask.Result?.Document?.Close(false);
                }
                catch (AggregateException ex)
                {
                    Log.WriteError(nameof(ConfigureSignatureViewModel), $"Opening logo file failed: {ex.Message}");
                }
            }

            // The path is set before the file is written, so a partly written temporary file is
            // also removed.
            if (this.logoTempFilePath != null)
            {
                try
                {
                    File.Delete(this.logoTempFilePath);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    Log.WriteError(nameof(ConfigureSignatureViewModel), $"Deleting logo file failed: {ex.Message}");
                }
            }
        }

        public SignatureViewModel SignatureViewModel { get; }

        public IEnumerable<DrawingsStorageItem> Signatures
        {
            get => signatures;
            private set => SetProperty(ref signatures, value);
        }

        public ICommand ConfigureSignaturesListCommand => configureSignaturesListCommand;

        public ICommand CreateSignatureCommand => createSignatureCommand;

        public DrawingsStorageItem SelectedSignature
        {
            get => selectedSignature;
            set
            {
                // Null values are ignored, so clearing the list selection keeps the previous style
                // and the commands stay enabled.
                if (value != null)
                {
                    SetProperty(ref selectedSignature, value);

                    signCommand.RaiseCanExecuteChanged();
                    createSignatureCommand.RaiseCanExecuteChanged();

                    // The style flags derive from the selected Id, so bindings on them are
                    // refreshed here.
                    this.RaisePropertyChanged(nameof(this.IsDefaultStyle));
                    this.RaisePropertyChanged(nameof(this.IsWithoutGraphicStyle));
                }
            }
        }

        /// <summary>
        /// Compares the selected entry's Id with the fixed key; false when nothing is selected.
        /// </summary>
        public bool IsDefaultStyle => string.Equals(this.SelectedSignature?.Id, defaultStyleKey);

        public bool IsWithoutGraphicStyle => string.Equals(this.SelectedSignature?.Id, withoutGraphicKey);

        public X509Certificate2Collection Certificates
        {
            get
            {
                return this.certificates;
            }
            set
            {
                // HasCertificates is derived from this collection, so its change is raised
                // alongside.
                this.SetProperty(ref this.certificates, value);
                this.RaisePropertyChanged(nameof(this.HasCertificates));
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
                this.signCommand.RaiseCanExecuteChanged();
                // The caption can contain the certificate's name and subject, so it is rebuilt on
                // every change.
                this.RaisePropertyChanged(nameof(this.SignatureText));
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

        /// <summary>
        /// False both for a null collection and for an empty one.
        /// </summary>
        public bool HasCertificates => this.Certificates != null && this.Certificates.Count > 0;

        /// <summary>
        /// Rebuilt on every read, so the date part always reflects the moment of reading.
        /// </summary>
        public string SignatureText => this.BuildSignatureText();

        public ICommand SignCommand => this.signCommand;

        public ICommand CancelCommand => this.cancelCommand;

        public ICommand RefreshListCommand => this.refreshListCommand;

        public ICommand ImportCommand => this.importCommand;

        public ICommand InfoCommand => this.infoCommand;

        public bool IsNameIncluded
        {
            get => this.isNameIncluded;
            set
            {
                this.SetProperty(ref this.isNameIncluded, value);
                this.RaisePropertyChanged(nameof(this.SignatureText));
            }
        }

        public bool IsDateIncluded
        {
            get => this.isDateIncluded;
            set
            {
                this.SetProperty(ref this.isDateIncluded, value);
                this.RaisePropertyChanged(nameof(this.SignatureText));
            }
        }

        public bool AreLabelsIncluded
        {
            get => this.areLabelsIncluded;
            set
            {
                this.SetProperty(ref this.areLabelsIncluded, value);
                this.RaisePropertyChanged(nameof(this.SignatureText));
            }
        }

        public bool IsWatermarkIncluded
        {
            get => this.isWatermarkIncluded;
            set
            {
                // The watermark is drawn behind the text, not in it, so SignatureText is not
                // refreshed here.
                this.SetProperty(ref this.isWatermarkIncluded, value);
            }
        }

        public bool IsDNIncluded
        {
            get => this.isDNIncluded;
            set
            {
                this.SetProperty(ref this.isDNIncluded, value);
                this.RaisePropertyChanged(nameof(this.SignatureText));
            }
        }

        public bool IsPDFVersionIncluded
        {
            get => this.isPDFVersionIncluded;
            set
            {
                this.SetProperty(ref this.isPDFVersionIncluded, value);
                this.RaisePropertyChanged(nameof(this.SignatureText));
            }
        }

        /// <summary>
        /// The PDF 2.0 flag alone allows inserting; without it, both older flags must be set, so
        /// having only INSERT_FORM_FIELD still returns false.
        /// </summary>
        public bool CanInsertSignature
        {
            get
            {
                Permissions perm = pdfdocumentViewModel.Document.EffectivePermissions;

                if ((perm & Permissions.INSERT_SIGNATURE_FORM_FIELD) != 0)
                {
                    // PDF 2.0
                    return true;
                }

                if ((perm & Permissions.INSERT_FORM_FIELD) == 0)
                {
                    // PDF 1.7 needs INSERT_FORM_FIELD
                    return false;
                }

                if ((perm & Permissions.INSERT_SIGNATURE_FORM_FIELD_17) == 0)
                {
                    // PDF 1.7 needs INSERT_SIGNATURE_FORM_FIELD_17
                    return false;
                }

                return true;
            }
        }

        private void InitCommands()
        {
            // Both signing and creating a new signature require a certificate and a selected
            // style.
            this.signCommand = new DelegateCommand(this.Sign, this.CanSign);

            // A false result tells the caller that nothing was signed.
            this.cancelCommand = new DelegateCommand(() => this.RaiseRequestClose(new SignDocumentResult(false)));

            this.refreshListCommand = new DelegateCommand(() =>
            {
                this.ReloadCertificates();
            });

            this.importCommand = new DelegateCommand(this.Import);

            this.infoCommand = new DelegateCommand(this.ShowInfo);

            this.configureSignaturesListCommand = new DelegateCommand(this.ConfigureSignaturesList);

            this.createSignatureCommand = new DelegateCommand(this.CreateSignature, this.CanSign);
        }

        private void ShowInfo()
        {
            if (this.SelectedCertificate != null)
            {
                // Opens the standard Windows certificate viewer for the selected certificate.
                X509Certificate2UI.DisplayCertificate(this.SelectedCertificate);
            }
        }

        private void Import()
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Digital ID files | *.pfx;*.p12";

            if (fileDialog.ShowDialog() == true)
            {
                try
                {
                    // The chosen .pfx or .p12 file is handed to the shell, which opens it with its
                    // registered handler; the list is reloaded only when that process exits.
                    var p = Process.Start(new ProcessStartInfo()
                    {
                        FileName = fileDialog.FileName,
                        UseShellExecute = true,
                    });
                    p.EnableRaisingEvents = true;
                    // The handler is removed again in P_Exited, so each import reloads the stores
                    // once.
                    p.Exited += P_Exited;
                }
                catch
                {
                    // Any failure to start the handler is logged and otherwise ignored.
                    Log.WriteRelease("Certificates", string.Format("Importation of a {0} failed", fileDialog.FileName));
                }
            }
        }

        private void P_Exited(object sender, EventArgs e)
        {
            (sender as Process).Exited -= P_Exited;

            this.ReloadCertificates();
        }

        private void ReloadCertificates()
        {
            this.Certificates = LoadCertificates();
            // Raised so bound controls re-read the selection against the new collection; the
            // selected instance itself is not replaced.
            this.RaisePropertyChanged(nameof(SelectedCertificate));
        }

        private bool CanSign()
        {
            return SelectedCertificate != null && this.selectedSignature != null;
        }

        /// <summary>
        /// The appearance is rendered before the signing info is read, so the widget already
        /// carries the final look when the parameters are passed on.
        /// </summary>
        private async void Sign()
        {
            await ImportSignatureIntoPDF();

            SigningInfo signingInfo = widget.LoadSigningInfo();

            // Locking sets no further changes as allowed and locks all fields after signing.
            if (ShouldLockAfterSigning)
            {
                signingInfo.MDPAccessPermissions = MDPAccessPermissions.NoAllowedChanges;
                signingInfo.LockAction = FieldsLockAction.LockAll;
            }

            pdfdocumentViewModel.SetSigningParams(
                SelectedCertificate,
                false,
                signingInfo,
                widget);

            // Options are saved only after a successful sign, never on cancel.
            this.SaveSignatureProperties();

            RaiseRequestClose(new SignDocumentResult(true));
        }

        /// <summary>
        /// Returns the horizontal extent across all four corners of every quadrilateral, e.g.
        /// corners at x 2, 5, 9 and 4 give 9 - 2 = 7; an empty array gives 0.
        /// </summary>
        private static double CalcWidth(Quadrilateral[] quads)
        {
            if (quads.Length == 0)
            {
                return 0;
            }

            double minX = quads[0].Point1.x;
            double maxX = minX;

            for (int i = 0; i < quads.Length; ++i)
            {
                Quadrilateral quad = quads[i];

                if (minX > quad.Point1.x)
                {
                    minX = quad.Point1.x;
                }

                if (minX > quad.Point2.x)
                {
                    minX = quad.Point2.x;
                }

                if (minX > quad.Point3.x)
                {
                    minX = quad.Point3.x;
                }

                if (minX > quad.Point4.x)
                {
                    minX = quad.Point4.x;
                }

                if (maxX < quad.Point1.x)
                {
                    maxX = quad.Point1.x;
                }

                if (maxX < quad.Point2.x)
                {
                    maxX = quad.Point2.x;
                }

                if (maxX < quad.Point3.x)
                {
                    maxX = quad.Point3.x;
                }

                if (maxX < quad.Point4.x)
                {
                    maxX = quad.Point4.x;
                }
            }

            return maxX - minX;
        }

        private static void FormatText(LayoutRoot root, VariableTextBlock textBlock, double width, double height)
        {
            // Everything is laid out at font size 1 first, so each measured width equals the width
            // per font-size unit.
            textBlock.FormatParagraphs(0, textBlock.ContentLength, new RichTextStyle { FontSize = 1d });

            double maxWordWidth = 0d;
            int pos = 0;
            // Walks the text word by word; positions outside a word advance by one character. The
            // widest word at size 1 bounds the largest font that still fits one word on a line.
            while (pos < textBlock.ContentLength)
            {
                if (textBlock.GetWordBoundaries(pos, out int startWord, out int wordLength))
                {
                    double w = CalcWidth(root.TextBoxes(textBlock, startWord, wordLength));
                    if (maxWordWidth < w)
                    {
                        maxWordWidth = w;
                    }

                    pos += wordLength;
                }
                else
                {
                    ++pos;
                }
            }

            // E.g. width 100 and widest word 10 at size 1 give a cap of 10; a one-line width of 50
            // gives a start of 2, lowered if the line height at that size exceeds the box height.
            double maxFontSize = width / maxWordWidth;
            double fontSize = width / textBlock.BoundingBox.Width;
            if (textBlock.BoundingBox.Height * fontSize > height)
            {
                fontSize = height / textBlock.BoundingBox.Height;
            }

            // Wrapping is enabled only after the single-line start size is computed, so larger
            // sizes can break onto more lines.
            textBlock.SetParagraphWidth(width);
            textBlock.WordWrap = true;

            // Grows the size by 20% per step, capped at maxFontSize, and stops before a step whose
            // wrapped height exceeds the box, e.g. 2, 2.4, 2.88 and so on.
            while (fontSize < maxFontSize)
            {
                double nextFontSize = fontSize * 1.2d;
                if (nextFontSize > maxFontSize)
                {
                    nextFontSize = maxFontSize;
                }

                textBlock.FormatParagraphs(0, textBlock.ContentLength, new RichTextStyle() { FontSize = nextFontSize });

                if (textBlock.BoundingBox.Height > height)
                {
                    break;
                }

                fontSize = nextFontSize;
            }

            // Reapplies the last size that fitted, since the loop may have left a size that was
            // too tall applied.
            textBlock.FormatParagraphs(0, textBlock.ContentLength, new RichTextStyle { FontSize = fontSize });
        }

        private static void SetText(FormContentLayout layout, Rect rect, string text)
        {
            // Starts at size 1 because FormatText measures at that size before scaling up.
            RichTextStyle style = new RichTextStyle { FontSize = 1d, FontFamily = "Arial" };

            VariableTextBlock textBlock = layout.AddTextBlock(style);
            textBlock.Replace(0, textBlock.ContentLength, text);

            FormatText(layout, textBlock, rect.Width, rect.Height);

            // horizontal center
            double dx = rect.Left + (rect.Width - textBlock.BoundingBox.Width) / 2;

            // vertical center
            double dy = rect.Top - textBlock.BoundingBox.Top - (rect.Height - textBlock.BoundingBox.Height) / 2;

            // A pure translation, with no scaling, that centers the formatted block inside rect in
            // both directions.
            layout.Transform(textBlock, new Matrix(1d, 0d, 0d, 1d, dx, dy));
        }

        private async Task ImportSignatureIntoPDF()
        {
            // The certificate's simple name is the text drawn by the default style.
            string name = SelectedCertificate.GetNameInfo(X509NameType.SimpleName, false);

            FormContentLayout layout = widget.CreateLayout();

            double width = layout.BoundingBox.Width;
            // A widget with no width or height gets no new appearance; its current appearance is
            // kept.
            if (width <= 0d)
            {
                return;
            }

            double height = layout.BoundingBox.Height;
            if (height <= 0d)
            {
                return;
            }

            if (this.IsWatermarkIncluded)
            {
                // Drawn first so the graphic and text added afterwards sit on top of it.
                await this.SetWatermark(layout);
            }

            if (!string.IsNullOrWhiteSpace(SignatureText))
            {
                double xOffsetText = 0;

                double yOffsetText = 0;

                bool isRTLDirection = false;

                // A wide box is split into left and right halves and a tall box into upper and
                // lower halves, with a 4-unit gap between them. E.g. 200 x 80 gives halves from 0
                // to 96 and from 102 to 198.
                if (width > height)
                {
                    xOffsetText = width / 2 + 2;
                    width = width / 2 - 4;
                    // Right-to-left order is only checked for the side-by-side split; a stacked
                    // split ignores it.
                    isRTLDirection = PDFApplication.MainWindow.FlowDirection == FlowDirection.RightToLeft;
                }
                else
                {
                    yOffsetText = height / 2 + 2;
                    height = height / 2 - 4;
                }

                // Left to right, the graphic goes in the left half and the text in the right;
                // right to left swaps them. In a stacked split the graphic goes in the upper half,
                // y growing upward.
                Rect topSectionRectangle = isRTLDirection ? new Rect(xOffsetText, 0, xOffsetText + width, height) : new Rect(0, yOffsetText, width, yOffsetText + height);
                Rect bottomSectionRectangle = isRTLDirection ? new Rect(0, yOffsetText, width, yOffsetText + height) : new Rect(xOffsetText, 0, xOffsetText + width, height);

                ImportGraphicIfNeeded(layout, topSectionRectangle, name);

                // With no graphic, the text uses the half the graphic would have taken.
                Rect rect = this.IsWithoutGraphicStyle ? topSectionRectangle : bottomSectionRectangle;
                SetText(layout, rect, this.SignatureText);
            }
            else
            {
                // Without caption text, the graphic fills the whole box.
                Rect bounds = new Rect(0, 0, width, height);
                this.ImportGraphicIfNeeded(layout, bounds, name);
            }

            // Commit writes the composed content as a form object, which becomes the widget's
            // appearance.
            ObjectId formId = layout.Commit();

            widget.SetAppearanceStream(formId);
        }

        private void ImportGraphicIfNeeded(FormContentLayout layout, Rect rect, string name)
        {
            // The no-graphic style draws nothing here; the default style writes the signer name as
            // text; any other entry draws its stored drawing.
            if (this.IsWithoutGraphicStyle)
            {
                return;
            }

            if (this.IsDefaultStyle)
            {
                SetText(layout, rect, name);
                return;
            }

            this.SetDrawing(layout, this.SelectedSignature.Drawing, rect);
        }

        private X509Certificate2Collection LoadCertificates()
        {
            X509Certificate2Collection collection = new X509Certificate2Collection();
            // The current user's store is read first, so its certificates come first in the list.
            this.LoadCertificates(StoreLocation.CurrentUser, collection);
            this.LoadCertificates(StoreLocation.LocalMachine, collection);

            return collection;
        }

        private void LoadCertificates(StoreLocation location, X509Certificate2Collection collection)
        {
            using (X509Store store = new X509Store(StoreName.My, location))
            {
                // OpenExistingOnly makes a missing store throw rather than be created.
                store.Open(OpenFlags.OpenExistingOnly);

                foreach (X509Certificate2 certificate in store.Certificates)
                {
                    // A certificate without a private key cannot sign and is skipped.
                    if (!certificate.HasPrivateKey)
                        continue;

                    bool isCertificateValid = false;

                    // Only certificates whose private key can be opened as RSA or DSA are kept;
                    // any exception while opening counts as not usable, so keys of other kinds are
                    // skipped.
                    try
                    {
                        isCertificateValid = (RSACertificateExtensions.GetRSAPrivateKey(certificate) != null);
                    }
                    catch
                    {
                        // ignored
                    }

                    if (!isCertificateValid)
                    {
                        try
                        {
                            if (DSACertificateExtensions.GetDSAPrivateKey(certificate) == null)
                                continue;
                        }
                        catch
                        {
                            continue;
                        }
                    }

                    bool exists = false;

                    // Avoids duplicates when the same certificate is present in both the user and
                    // machine stores.
                    foreach (X509Certificate2 cert in collection)
                    {
                        if (cert.Equals(certificate))
                        {
                            exists = true;
                            break;
                        }
                    }

                    if (!exists && CheckIsSignables(certificate))
                    {
                        collection.Add(certificate);
                    }
                }
            }
        }

        public static bool CheckIsSignables(X509Certificate2 certificate)
        {
            // Certificates before version 3 carry no extensions, so they are always accepted.
            if (certificate.Version < 3)
            {
                return true;
            }

            bool hasKeyUsage = false;
            bool isSignable = false;

            foreach (var keyUsage in certificate.Extensions.OfType<X509KeyUsageExtension>())
            {
                hasKeyUsage = true;

                if (keyUsage.KeyUsages.HasFlag(X509KeyUsageFlags.DigitalSignature)
                    || keyUsage.KeyUsages.HasFlag(X509KeyUsageFlags.NonRepudiation))
                {
                    isSignable = true;
                    break;
                }
            }

            // A key usage extension that grants neither digital signature nor non-repudiation
            // excludes the certificate; without that extension, key usage does not restrict it.
            if (hasKeyUsage && !isSignable)
            {
                return false;
            }

            var usageOids = new[]
            {
                "1.3.6.1.5.5.7.3.3", // Code signing
                "1.3.6.1.5.5.7.3.4", // Email protection
                "2.5.29.37.0", // unrestricted
                "1.2.840.113583.1.1.5"
            };

            bool hasEnhancedKeyUsage = false;

            // If any enhanced key usage extension is present, one of the listed OIDs must appear
            // in it; with no such extension the certificate is accepted.
            foreach (var extension in certificate.Extensions.OfType<X509EnhancedKeyUsageExtension>())
            {
                hasEnhancedKeyUsage = true;

                foreach (var oid in extension.EnhancedKeyUsages)
                {
                    if (usageOids.Contains(oid.Value))
                    {
                        return true;
                    }
                }
            }

            return hasEnhancedKeyUsage ? false : true;
        }

        private string BuildSignatureText()
        {
            StringBuilder builder = new StringBuilder();

            // Entries appear in a fixed order, name, date, subject, version, each optionally
            // prefixed by its localized label.
            if (this.IsNameIncluded)
            {
                this.AddNewLineIfNeeded(builder);

                if (this.AreLabelsIncluded)
                {
                    builder.Append(LocalizersRegistry.Localize("SignatureSignerInfo"));
                }
                builder.Append(SelectedCertificate?.GetNameInfo(X509NameType.SimpleName, false));
            }

            if (this.IsDateIncluded)
            {
                this.AddNewLineIfNeeded(builder);

                if (this.AreLabelsIncluded)
                {
                    builder.Append(LocalizersRegistry.Localize("SignatureDateInfo"));
                }

                DateTime now = DateTime.Now;
                // E.g. an offset of +02:00 gives "+02:00" and -05:30 gives "-05:30", the minus
                // coming from the negative hour; a zero offset gives "00:00" with no sign.
                var utcOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
                var sign = (utcOffset.TotalMinutes > 0 ? "+" : string.Empty);
                var offsetString = string.Format("{0}{1:00}:{2:00}", sign, utcOffset.Hours, Math.Abs(utcOffset.Minutes));
                string dateTime = $"{now.ToShortDateString()} {now.ToShortTimeString()} {offsetString}";

                builder.Append(dateTime);
            }

            if (this.IsDNIncluded)
            {
                this.AddNewLineIfNeeded(builder);

                if (this.AreLabelsIncluded)
                {
                    builder.Append(LocalizersRegistry.Localize("SignatureDNInfo"));
                }
                // The full subject distinguished name of the certificate.
                builder.Append(SelectedCertificate?.Subject);
            }

            if (this.IsPDFVersionIncluded)
            {
                this.AddNewLineIfNeeded(builder);

                if (this.AreLabelsIncluded)
                {
                    builder.Append(LocalizersRegistry.Localize("SignatureSoftwareVersionInfo"));
                }
                string fullVersion = MiraLor.Utils.ApplicationUtils.GetProductVersion();
                builder.Append("PDF Extra " + LocalizersRegistry.Localize("VersionLabel") + fullVersion);
            }

            return builder.ToString();
        }

        private void AddNewLineIfNeeded(StringBuilder builder)
        {
            // Adds a line break only between entries, so the text never starts with an empty line.
            if (builder.Length > 0)
            {
                builder.AppendLine();
            }
        }

        private async Task SetWatermark(FormContentLayout layout)
        {
            try
            {
                // Awaits the page opened from the watermark file; a null page, missing resource or
                // failed open leaves the box without watermark.
                Page page = await this.GetLogoPage();
                if (page is null)
                {
                    return;
                }

                // Copies the watermark page into the signed document as a form object so the
                // widget's content can reference it.
                ObjectId formId = page.ExportAsXObjectForm(this.pdfdocumentViewModel.Document.Document, default);
                if (!formId.IsValid)
                {
                    return;
                }

                XObjectLayout xObjectLayout = layout.AddXObject(formId);

                double mediaBoxWidth = layout.BoundingBox.Width;
                double mediaBoxHeight = layout.BoundingBox.Height;
                // E.g. a 200 x 80 box gives a size of 40 and an offset of (80, 20), so a 1 x 1
                // square of the form lands centered in the box.
                double watermarkSize = mediaBoxWidth > mediaBoxHeight ? mediaBoxHeight * 0.5d : mediaBoxWidth * 0.5d;
                Matrix ctm = new Matrix(
                    watermarkSize,
                    0d,
                    0d,
                    watermarkSize,
                    (mediaBoxWidth - watermarkSize) / 2,
                    (mediaBoxHeight - watermarkSize) / 2);
                layout.Transform(xObjectLayout, ctm);
            }
            catch (Exception ex)
            {
                Log.WriteError(nameof(ConfigureSignatureViewModel), $"Setting watermark failed: {ex.Message}");
            }
        }

        private Task<PagedDocument> OpenLogoFileAsync()
        {
            Uri pdfLogoUri = new Uri(@"pack://application:,,,/PDFCommon;component/Resources/SignatureWatermark.pdf", UriKind.Absolute);
            StreamResourceInfo logoPDFResource = Application.GetResourceStream(pdfLogoUri);
            if (logoPDFResource != null)
            {
                // GetTempFileName creates an empty file; it is deleted and its name reused with a
                // .pdf extension.
                string tempFileName = Path.GetTempFileName();
                File.Delete(tempFileName);
                string tempFilePathLocation = tempFileName + ".pdf";
                this.logoTempFilePath = tempFilePathLocation;
                string tempFolder = Path.GetTempPath();
                using (FileStream fileStream = new FileStream(tempFilePathLocation, FileMode.Create, FileAccess.Write))
                {
                    logoPDFResource.Stream.CopyTo(fileStream);
                }

                // The watermark document gets its own environment using the temporary folder.
                var env = DocumentEnvironment.CreateEnvironment(PDFApplication.Environment, tempFolder, false);
                return PagedDocument.OpenAsync(tempFilePathLocation, env);
            }
            else
            {
                Log.WriteError(nameof(ConfigureSignatureViewModel), "Logo file resource not found: " + pdfLogoUri.ToString());
                // Callers treat a null task as having no watermark.
                return null;
            }
        }

        private Task<PDF.Page> GetLogoPage()
        {
            if (this.openLogoFileTask == null)
            {
                return Task.FromResult<Page>(null);
            }

            // The continuation runs on the current synchronization context, so this must be called
            // from a thread that has one, such as the UI thread that runs Sign.
            return this.openLogoFileTask.ContinueWith(
                    (task) =>
                    {
                        if (task.IsFaulted)
                        {
                            // Rethrows the open failure so SetWatermark's handler logs it.
                            throw new AggregateException(task.Exception);
                        }

                        if (task.Result == null)
                        {
                            return null;
                        }

                        this.watermarkDocument = task.Result;
                        var doc = this.watermarkDocument.Document;

                        if (doc == null)
                        {
                            return null;
                        }

                        // Only the first page of the watermark file is used.
                        var pageId = doc.GetPageId(0);

                        return PDF.Page.Open(doc, pageId);
                    }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void SetDrawing(FormContentLayout layout, System.Windows.Media.Drawing drawing, Rect rect)
        {
            PdfFormXObjectWriter writer = new PdfFormXObjectWriter(this.pdfdocumentViewModel.Document.Document)
            {
                Drawing = drawing
            };
            // The WPF drawing is written into the document as a form object; an invalid id means
            // nothing is drawn.
            ObjectId formId = writer.Commit();
            if (formId.IsValid)
            {
                XObjectLayout xObjectLayout = layout.AddXObject(formId);

                double dx = xObjectLayout.BoundingBox.Width;
                double dy = xObjectLayout.BoundingBox.Height;
                Point origin = xObjectLayout.BoundingBox.LowerLeft;

                double hScale = rect.Width / dx;
                double vScale = rect.Height / dy;

                // Uses the smaller scale so the whole drawing fits without distortion.
                double scale = Math.Min(hScale, vScale);

                // Centers the scaled drawing, then shifts by the scaled origin so a drawing whose
                // box does not start at (0, 0) still lands inside rect.
                double offsetX = (rect.Width - (dx * scale)) / 2;
                double offsetY = (rect.Height - (dy * scale)) / 2;

                if (!origin.Equals(null))
                {
                    offsetX -= (origin.x * scale);
                    // E.g. rect from y 102 to 198 and a 40 x 20 drawing at (0, 0): scale 2,
                    // centered offset 28, plus 102 gives 130, so the drawing covers 130 to 170.
                    offsetY -= (origin.y * scale) - rect.Bottom;
                }

                Matrix ctm = new Matrix(1d * scale, 0d, 0d, 1d * scale, rect.LowerLeft.x + offsetX, offsetY);
                layout.Transform(xObjectLayout, ctm);
            }
        }

        private async void ConfigureSignaturesList()
        {
            // Three fixed entries come first: the default style, the no-graphic style and an entry
            // with a null id. CreateSignature relies on this count of three.
            IEnumerable<DrawingsStorageItem> customItems = [new DrawingsStorageItem(this.defaultStyleKey, null), new DrawingsStorageItem(this.withoutGraphicKey, null), new DrawingsStorageItem(null, null)];
            await this.SignatureViewModel.CollectSignatures();

            if (this.SignatureViewModel.SignaturesList != null)
            {
                // If the shared view model has no list, Signatures keeps its previous value.
                this.Signatures = customItems.Concat(this.SignatureViewModel.SignaturesList);
            }

            // During construction the saved style id is restored; later runs try to keep the
            // current selection.
            string id = this.isInitializing ? SettingsHelper.SelectedDigitalSignatureId : this.SelectedSignature?.Id;
            // Entries with a null id never match; with no match the first entry, the default
            // style, is selected. More than one entry with the same id makes SingleOrDefault
            // throw.
            this.SelectedSignature = (this.Signatures?.SingleOrDefault((DrawingsStorageItem s) => s.Id != null && s.Id.Equals(id))) ?? this.Signatures?.FirstOrDefault();
            this.isInitializing = false;
        }

        private void InitSignatureTextProperties()
        {
            // Each setter raises its change, so bindings pick up the restored values.
            this.IsNameIncluded = SettingsHelper.IsNameIncludedInDigitalSignature;
            this.IsDateIncluded = SettingsHelper.IsDateIncludedInDigitalSignature;
            this.IsDNIncluded = SettingsHelper.IsDNIncludedInDigitalSignature;
            this.IsPDFVersionIncluded = SettingsHelper.IsPDFVersionIncludedInDigitalSignature;
            this.AreLabelsIncluded = SettingsHelper.AreLabelsIncludedInDigitalSignature;
            this.IsWatermarkIncluded = SettingsHelper.IsWatermarkIncludedInDigitalSignature;
        }

        private void SaveSignatureProperties()
        {
            SettingsHelper.IsNameIncludedInDigitalSignature = this.IsNameIncluded;
            SettingsHelper.IsDateIncludedInDigitalSignature = this.IsDateIncluded;
            SettingsHelper.IsDNIncludedInDigitalSignature = this.IsDNIncluded;
            SettingsHelper.IsPDFVersionIncludedInDigitalSignature = this.IsPDFVersionIncluded;
            SettingsHelper.AreLabelsIncludedInDigitalSignature = this.AreLabelsIncluded;
            SettingsHelper.IsWatermarkIncludedInDigitalSignature = this.IsWatermarkIncluded;
            // Reads the selected Id without a null check; Sign only runs when CanSign has seen a
            // selected style.
            SettingsHelper.SelectedDigitalSignatureId = this.SelectedSignature.Id;
        }

        private void CreateSignature()
        {
            var dialog = new AddSignatureDialog();

            // The shared signature view model is reset before it serves as the new dialog's data
            // context, so no earlier drawing remains.
            this.SignatureViewModel.Reset();
            dialog.DataContext = this.SignatureViewModel;

            if (dialog.ShowDialog() == true)
            {
                // Only an accepted dialog stores the new drawing; cancelling leaves the list
                // unchanged.
                var newItem = DrawingsStorage.Add(dialog.Drawing, null);

                var sigs = Signatures.ToList();
                // Index 3 places the new drawing right after the three fixed entries, ahead of
                // older drawings.
                sigs.Insert(3, newItem);

                Signatures = sigs;
                SelectedSignature = newItem;
            }
        }
    }
}

/*
 * Shows the signatures of the bound PagedDocument in a list and handles the list's commands. When
 * Document changes, the ListView is rebound to Document.Signatures. The CanExecute handlers enable
 * each command based on the selected SignatureInfo and on
 * DigitalSignaturesHelper.IsValidationInProgress. The Executed handlers pass the selected item,
 * its index or the whole document to DigitalSignaturesHelper or SignatureDetailsDialog. Moving to
 * a signature's widget is not done here; it is raised through ItemClick with a page number and
 * widget id, from the go-to command or from a left click on a list item.
 */
using PDF;
using PDF.Controls;
using PDF.Controls.Events;
using PDFApp.Dialogs;
using PDFApp.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PDFApp.Controls
{
    public partial class DigitalSignaturesView : UserControl
    {
        public static readonly DependencyProperty DocumentProperty =
            DependencyProperty.Register("Document", typeof(PagedDocument), typeof(DigitalSignaturesView),
                new PropertyMetadata(null, OnDocumentChanged));

        /// <summary>
        /// Replaces the list source on every change of Document; a null document leaves the list
        /// empty because the null-conditional yields null.
        /// </summary>
        static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var digitalSignaturesView = (DigitalSignaturesView)d;
            digitalSignaturesView.ListView.ItemsSource = digitalSignaturesView.Document?.Signatures;
        }

        public PagedDocument Document
        {
            get { return (PagedDocument)GetValue(DocumentProperty); }
            set { SetValue(DocumentProperty, value); }
        }

        public DigitalSignaturesView()
        {
            InitializeComponent();
            // Makes this control the command target, so the item's command resolves against this
            // control's command bindings and its current selection.
            CommonSignatureContextMenuItem.CommandTarget = this;
        }

        /// <summary>
        /// Raised only by OnGoToSignatureField, with the page number from Document.GetPageNumber
        /// and the signature's WidgetId; what happens next is up to the subscribers.
        /// </summary>
        public event EventHandler<AnnotationEventArgs> ItemClick;

        private void OnShowSignatureProperties(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            SignatureDetailsDialog.ShowDialog((ListView.SelectedItem as SignatureInfo).Field.Signature);
        }

        private void CanExecuteSignatureCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            var signatureInfo = ListView.SelectedItem as SignatureInfo;
            e.CanExecute = (signatureInfo != null) && (signatureInfo.Field.Signature != null);
        }

        private void OnValidateAllSignatures(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            DigitalSignaturesHelper.ValidateAllSignatures(Document);
        }

        private void OnValidateSignature(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            // Validation goes by index, which works because the list is bound straight to
            // Document.Signatures, so SelectedIndex is the position in that collection.
            DigitalSignaturesHelper.ValidateSignature(Document, ListView.SelectedIndex);
        }

        /// <summary>
        /// Never reads e, which is why the mouse handler can pass null. Returns quietly when
        /// nothing is selected, the widget is hidden or the page id is invalid.
        /// </summary>
        private void OnGoToSignatureField(object sender, ExecutedRoutedEventArgs e)
        {
            if (ListView.SelectedItem == null)
            {
                return;
            }

            SignatureInfo signatureInfo = (SignatureInfo)ListView.SelectedItem;

            if (!signatureInfo.IsWidgetVisible || !signatureInfo.PageId.IsValid)
            {
                return;
            }
            
            // An exception from the page lookup or from an ItemClick subscriber is swallowed, so a
            // failed navigation simply does nothing.
            try
            {
                int pageNumber = Document.GetPageNumber(signatureInfo.PageId);
                ItemClick?.Invoke(this, new AnnotationEventArgs(pageNumber, signatureInfo.WidgetId));
            }
            catch (Exception)
            {
                return;
            }

        }

        /// <summary>
        /// True only when the click landed on an element whose DataContext is a SignatureInfo, that
        /// is, inside a list item rather than on empty list space.
        /// </summary>
        private bool IsSignatureItemClicked(object originalSource)
        {
            var element = originalSource as FrameworkElement;
            return (element != null) && (element.DataContext is SignatureInfo);
        }

        private void ListView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsSignatureItemClicked(e.OriginalSource))
            {
                OnGoToSignatureField(sender, null);
            }
        }

        private void CanExecuteValidateAll(object sender, CanExecuteRoutedEventArgs e)
        {
            // Validate-all needs at least one listed item and no validation already running.
            e.CanExecute = (ListView.Items != null)
                && (ListView.Items.Count > 0)
                && !DigitalSignaturesHelper.IsValidationInProgress;
        }

        /// <summary>
        /// Blocks single validation while any validation runs. Otherwise it applies the same check
        /// as show-properties: an item is selected and its field has a non-null Signature.
        /// </summary>
        private void CanValidateSignature(object sender, CanExecuteRoutedEventArgs e)
        {
            if (DigitalSignaturesHelper.IsValidationInProgress)
            {
                e.CanExecute = false;
                e.Handled = true;
            }
            else
            {
                CanExecuteSignatureCommand(sender, e);
            }
        }

        private void CanGoToSignatureField(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            var signatureInfo = ListView.SelectedItem as SignatureInfo;

            // Uses TryGetPageNumber so this check cannot throw; a null result disables the
            // command, matching the cases in which OnGoToSignatureField would bail out.
            e.CanExecute = (signatureInfo != null)
                  && signatureInfo.IsWidgetVisible
                  && signatureInfo.PageId.IsValid
                  && Document.TryGetPageNumber(signatureInfo.PageId) != null;
        }

        private void OnViewSignedVersion(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            // Reads the SignatureInfo from the DataContext of the element that raised the command,
            // not from the selection.
            DigitalSignaturesHelper.OpenDocumentRevision((SignatureInfo)((FrameworkElement)e.OriginalSource).DataContext);
        }

        /// <summary>
        /// For a right tap or two-finger tap, walks up from the element under the pen toward the
        /// ListView. It selects and focuses the first ListBoxItem it finds, so selection-based
        /// commands act on the tapped item.
        /// </summary>
        protected override void OnPreviewStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            base.OnPreviewStylusSystemGesture(e);

            SystemGesture systemGesture = e.SystemGesture;
            if (systemGesture != SystemGesture.RightTap && systemGesture != SystemGesture.TwoFingerTap)
                return;
            for (DependencyObject visualHit = ListView.InputHitTest(e.GetPosition(ListView)) as DependencyObject; visualHit != null && visualHit != ListView; visualHit = VisualTreeHelper.GetParent(visualHit))
            {
                if (visualHit is ListBoxItem listBoxItem)
                {
                    listBoxItem.IsSelected = true;
                    listBoxItem.Focus();
                    break;
                }
            }
        }
    }
}

/*
 * Lists the signatures of a PagedDocument and routes the signature commands for that list to
 * DigitalSignaturesHelper and dialogs: properties, validate one or all, go to field, view signed
 * version and clear. Setting Document rebinds the list to the document's Signatures. Each handler
 * takes its SignatureInfo from the list selection or from the DataContext of the clicked element.
 * Going to a field does not navigate here; it raises ItemClick with a page index and widget id for
 * the host. Validation commands are disabled while the helper reports validation in progress.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MiraLor.Commands;
using PDF;
using PDF.Controls;
using PDFCommon.Dialogs;
using PDFCommon.Utils;


namespace PDFCommon.Controls
{
	//================================================================================
	/// <summary>
	/// Interaction logic for DigitalSignaturesView.xaml
	/// </summary>
    public partial class DigitalSignaturesView : UserControl
	{
		//--------------------------------------------------------------------------------
		#region Data members

		public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register("Document", typeof(PagedDocument), typeof(DigitalSignaturesView), new PropertyMetadata(null, OnDocumentChanged));

		#endregion

		//--------------------------------------------------------------------------------
		#region Data members

		public PagedDocument Document
		{
			set { SetValue(DocumentProperty, value); }
			get { return (PagedDocument)GetValue(DocumentProperty); }
		}

		#endregion

		//--------------------------------------------------------------------------------
		#region Construction

		static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DigitalSignaturesView v = (DigitalSignaturesView)d;
			// A null Document sets ItemsSource to null, which empties the list.
			v.ListView.ItemsSource = v.Document?.Signatures;
		}

		public	DigitalSignaturesView()
		{
            InitializeComponent();

            // Makes the context menu item raise its command on this control rather than on
            // whatever element holds focus, so the handlers defined here are evaluated for it.
            CommonSignatureContextMenuItem.CommandTarget = this;
		}

		#endregion

		//--------------------------------------------------------------------------------
		#region Events

		public event EventHandler<EditWidgetEventArgs> ItemClick;

		#endregion

		//--------------------------------------------------------------------------------
		#region Commands

		private void OnShowSignatureProperties(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;

			SignatureInfo si = (ListView.SelectedItem as SignatureInfo);
            // Expects a selected SignatureInfo whose field has a signature, which is what
            // CanExecuteSignatureCommand checks before enabling the command.
            Signature sig = si.Field.Signature;

            SignatureDetailsDialog.ShowDialog(Document, sig);
		}

		private void CanExecuteSignatureCommand(object sender, CanExecuteRoutedEventArgs e)
		{
            e.Handled = true;

			SignatureInfo si = ListView.SelectedItem as SignatureInfo;
			e.CanExecute = si != null && si.Field.Signature != null;
		}

		private void OnValidateAllSignatures(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
            DigitalSignaturesHelper.ValidateAllSignatures(Document);

        }

		private void OnValidateSignature(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
            // The helper gets the list position of the selection rather than the SignatureInfo
            // itself.
            DigitalSignaturesHelper.ValidateSignature(Document, ListView.SelectedIndex, true);
		}

		private void OnGoToSignatureField(object sender, ExecutedRoutedEventArgs e)
		{
			// Also called from the mouse-up handler with null event args, so this method never
			// reads e or sets Handled.
			if (ListView.SelectedItem == null)
			{
				return;
			}

			SignatureInfo si = (SignatureInfo)ListView.SelectedItem;
			// A hidden widget or an invalid page id gives no place to navigate to, so no event is
			// raised.
			if (!si.IsWidgetVisible || !si.PageId.IsValid())
			{
				return;
			}

			// Any exception from the page lookup or from ItemClick subscribers is swallowed, so a
			// failed jump leaves the view unchanged.
			try
			{
				int pageInd = Document.GetPageNumber(si.PageId);
				ItemClick?.Invoke(this, new EditWidgetEventArgs(pageInd, si.WidgetId));
			}
			catch (Exception) { }
		}

		#endregion

		//--------------------------------------------------------------------------------
		#region UI Events

		private bool IsSignatureItemClicked(object originalSource)
		{
			// True only when the click hit an element bound to a SignatureInfo, meaning an item's
			// content; clicks on empty list space do not count.
			return (originalSource is FrameworkElement fe && (fe.DataContext) is SignatureInfo);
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
            // allow also when validation is done, for possible multiple calls to work
            e.CanExecute = ListView.Items != null && ListView.Items.Count > 0 && !DigitalSignaturesHelper.IsValidationInProgress;
        }

		private void CanValidateSignature(object sender, CanExecuteRoutedEventArgs e)
		{
            // While a validation is running, single validation is disabled before the selection is
            // checked.
            if (DigitalSignaturesHelper.IsValidationInProgress)
            {
                e.CanExecute = false;
                e.Handled = true;
                return;
            }

            CanExecuteSignatureCommand(sender, e);
		}

		private void CanGoToSignatureField(object sender, CanExecuteRoutedEventArgs e)
		{
			e.Handled = true;

			SignatureInfo si = ListView.SelectedItem as SignatureInfo;
			// TryGetPageNumber yields null for a page not in the document, so the command is
			// disabled instead of relying on the catch in OnGoToSignatureField.
			e.CanExecute = si != null && si.IsWidgetVisible && si.PageId.IsValid() && Document.TryGetPageNumber(si.PageId) != null;
		}

		private void OnViewSignedVersion(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			// The signature comes from the clicked element's DataContext, not the list selection,
			// so the command acts on the row it was invoked from.
			var data = (FrameworkElement)e.OriginalSource;
			var si = (SignatureInfo)data.DataContext;

			DigitalSignaturesHelper.OpenDocumentRevision(si);
		}

		private void OnClearSignature(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			var data = (FrameworkElement)e.OriginalSource;
			var si = (SignatureInfo)data.DataContext;
			DigitalSignaturesHelper.ClearSignature(si);
			// Clearing changes the document, so its state is flagged after the helper returns.
			Document.MarkState(true);
		}

		private void CanClearSignature(object sender, CanExecuteRoutedEventArgs e)
		{
			e.Handled = true;
			var data = (FrameworkElement)e.OriginalSource;
			var si = (SignatureInfo)data.DataContext;
			e.CanExecute = DigitalSignaturesHelper.CanClearSignature(Document, si);
		}

        protected override void OnPreviewStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            // When right clicking on the signature list we need to update selection to make sure the menu shows properly
            // This seems to be an issue with the Pen mode which is is handled by a different event than the mouse

            base.OnPreviewStylusSystemGesture(e);

            switch (e.SystemGesture)
            {
                case SystemGesture.TwoFingerTap:
                case SystemGesture.RightTap:
                    // Pen right-taps and two-finger taps do not select the item the way a mouse
                    // right-click does. This code hit-tests at the gesture point and walks up the
                    // visual tree to the enclosing ListBoxItem, then selects and focuses it so the
                    // context menu acts on that row. The walk stops at the ListView, so taps
                    // outside any item leave the selection alone.
                    DependencyObject originalSource = ListView.InputHitTest(e.GetPosition(ListView)) as DependencyObject;

                    DependencyObject parent = originalSource;
                    while (parent != null)
                    {
                        if (parent is ListBoxItem listBoxItem)
                        {
                            listBoxItem.IsSelected = true;
                            listBoxItem.Focus();
                            return;
                        }

                        if (parent == ListView)
                        {
                            return;
                        }

                        parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
                    }

                    break;
            }
        }

        #endregion
    }
}

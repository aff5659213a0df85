/*
 * Shows a banner only when the bound PagedDocument lacks any of six required permissions, and
 * explains why. Setting Document moves the PropertyChanged subscription from the old document to
 * the new one and refreshes the banner, and later SignaturesStatus changes refresh it again. For a
 * signed document, the text and icon follow the signature status and the button expands the
 * signatures panel. Otherwise the button keeps asking for the owner password until it succeeds or
 * is cancelled.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PDF;
using PDF.Controls;
using PDFCommon.Converters;
using Telerik.Windows.Controls;
using OfficeSuite.Localization;

namespace PDFCommon.Controls
{
	public partial class RestrictionsInfo : UserControl
	{
		public static readonly DependencyProperty DocumentProperty =
		DependencyProperty.Register("Document", typeof(PagedDocument), typeof(RestrictionsInfo),
			new PropertyMetadata(null, new PropertyChangedCallback(OnDocumentChanged)));
		public static readonly DependencyProperty IsSignaturesPanelExpandedProperty =
			DependencyProperty.Register("IsSignaturesPanelExpanded", typeof(bool), typeof(RestrictionsInfo),
				new PropertyMetadata(false, new PropertyChangedCallback(OnIsSignaturesPanelExpandedChaned)));

		public RestrictionsInfo()
		{
			InitializeComponent();
			// Document is still null here, so this first refresh collapses the banner.
			UpdateRestrictionsInfo();
		}

		public string Description
		{
			get { return TextBlock.Text; }
			private set { TextBlock.Text = value; }
		}

		public PagedDocument Document
		{
			get { return (PagedDocument)GetValue(DocumentProperty); }
			set { SetValue(DocumentProperty, value); }
		}

		public bool IsSignaturesPanelExpanded
		{
			get { return (bool)GetValue(IsSignaturesPanelExpandedProperty); }
			set { SetValue(IsSignaturesPanelExpandedProperty, value); }
		}

		private static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RestrictionsInfo self = (RestrictionsInfo)d;

			// Unhooking the old document stops its later SignaturesStatus changes from refreshing
			// this control after the document has been replaced.
			if (e.OldValue as PagedDocument != null)
			{
				(e.OldValue as PagedDocument).PropertyChanged -= self.OnDocumentPropertyChanged;
			}

			if (e.NewValue as PagedDocument != null)
			{
				(e.NewValue as PagedDocument).PropertyChanged += self.OnDocumentPropertyChanged;
			}

			self.UpdateRestrictionsInfo();
		}

		private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only signature status changes cause a refresh; other document property changes leave
			// the banner as it is.
			if (e.PropertyName == "SignaturesStatus")
			{
				UpdateRestrictionsInfo();
			}
		}

		private static void OnIsSignaturesPanelExpandedChaned(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RestrictionsInfo self = (RestrictionsInfo)d;
			// The button is disabled when there is no document, or when a signed document's panel
			// is already expanded. For example, signed with the panel expanded disables it, while
			// an unsigned document keeps it enabled. This runs only when IsSignaturesPanelExpanded
			// changes.
			self.ActionButton.IsEnabled = self.Document != null && !(self.Document.IsSigned && self.IsSignaturesPanelExpanded);
		}

		private void EnterOwnerPassword()
		{
			// The loop leaves only on a successful SetPassword or on cancel, and it asks again
			// after each wrong password.
			while (true)
			{
				MiraLor.PasswordBetaDialog dlg = new MiraLor.PasswordBetaDialog();
				dlg.PasswordLabel = LocalizersRegistry.Localize("EnterOwnerPassword");
				dlg.ShowDialog();

				if (dlg.DialogResult == true)
				{
					try
					{
						// A PDF.Error thrown here is reported as a wrong password, and the prompt
						// is shown again.
						Document.SetPassword(dlg.UserPassword);

						// if succeeded break from this while loop
						break;
					}
					catch (PDF.Error)
					{
						MiraLor.GaldeTix.Show(LocalizersRegistry.Localize("RemoveProtectionDialog_WrongPassword"),
							LocalizersRegistry.Localize("RemoveProtectionDialog_Title"),
							MiraLor.GaldeTixButton.OK, MiraLor.GaldeTixImage.Warning);
					}
				}
				else
				{
					// if cancel return
					return;
				}
			}

			// update restrictions info
			UpdateRestrictionsInfo();
		}

		private void UpdateRestrictionsInfo()
		{
			Permissions requiredPermissions = Permissions.PDFPermNoEncrypt | Permissions.PDFPermEdit | Permissions.PDFPermEditForms |
											  Permissions.PDFPermCopy | Permissions.PDFPermPrint | Permissions.PDFPermPrintHigh;

			// The document counts as restricted if any one of the flags is missing. For example,
			// all flags except PDFPermPrint makes the AND differ from the mask, so it is
			// restricted. A null Document is never restricted, so the banner collapses.
			bool documentRestricted = Document != null && (Document.Permissions & requiredPermissions) != requiredPermissions;

			if (documentRestricted)
			{
				if (Document.IsSigned)
				{
					switch (Document.SignaturesStatus)
					{
						case SignatureStatus.Pending:
							Description = LocalizersRegistry.Localize("DigitalSignatures_status_description_NotValidated");
							break;

						case SignatureStatus.Valid:
							Description = LocalizersRegistry.Localize("DigitalSignatures_status_description_Valid");
							break;

						case SignatureStatus.Invalid:
							Description = LocalizersRegistry.Localize("DigitalSignatures_status_description_Invalid");
							break;

						case SignatureStatus.UntrustedIssuer:
							Description = LocalizersRegistry.Localize("DigitalSignatures_status_description_NotTrusted");
							break;

						default:
							// Any other status gets fallback text that is not localized and names
							// the enum value.
							Description = string.Format("The document contains digital signatures [{0}]",
								Document.SignaturesStatus);
							break;
					}

					// The icon is shown only for signed documents and is collapsed again in the
					// unsigned branch.
					Icon.Source = SignatureStatusToImageSourceConverter.LoadImage(Document.SignaturesStatus);
					Icon.Visibility = Visibility.Visible;
					ActionButton.Content = LocalizersRegistry.Localize("DigitalSignatures_show_panel");
				}
				else
				{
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

		private void OnClose(object sender, RoutedEventArgs e)
		{
			// Hides the banner only until the next refresh finds the document restricted again.
			Visibility = Visibility.Collapsed;
		}

		private void OnActionButtonClick(object sender, RoutedEventArgs e)
		{
			// For signed documents the button only expands the signatures panel, which in turn may
			// disable the button.
			if (Document.IsSigned)
			{
				_ = PDFApplication.ActivePdfDocumentViewModel;
				IsSignaturesPanelExpanded = true;
			}
			else
			{
				EnterOwnerPassword();
			}
		}
	}
}

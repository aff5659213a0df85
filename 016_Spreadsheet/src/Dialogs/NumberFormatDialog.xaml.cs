/*
 * Number format picker control backed by a BindableNumberFormatBase. InitModal builds a fresh one
 * and InitModeless uses the shared ribbon view model, and one of the two must run before
 * NumberFormat or the confirm methods are used. Setting NumberFormat loads a format, falls back to
 * General on null and resets the modified flag. The confirm methods let a host block closing: each
 * passes when nothing has changed, otherwise it checks the custom code or the library's capacity,
 * then selects the containing tab and alerts on failure.
 */
using ExcelLibInterop;
using OfficeSuite.Localization.Resources;
using Spreadsheet.ViewModels.Bindables;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Dialogs
{
	/// <summary>
	/// Interaction logic for NumberFormatDialog.xaml
	/// </summary>
	public partial class NumberFormatDialog : UserControl
	{
		BindableNumberFormatBase ViewModel;

		public NumberFormatDialog()
		{
			InitializeComponent();
		}

		public bool IsModified { get { return ViewModel?.IsModified == true; } }

		public NumberFormat NumberFormat
		{
			get { return ViewModel.NumberFormat; }
			set
			{
				ViewModel.NumberFormat = value ?? NumberFormat.General();
				if (value is null)
				{
					ViewModel.ClearCategory();
				}
				// If the view model finds no current variation for a date/time format, it loads a
				// clone retyped as custom instead.
				if (value is not null && value.Type == EFormatTypes.eFormatDateTime && ViewModel.CurrentVariation == null)
				{
					// Add a new variation
					var variationNf = value.Clone();
					variationNf.Type = EFormatTypes.eFormatCustom;
					ViewModel.NumberFormat = variationNf;
				}
				// Cleared last, so loading a format never counts as a user change.
				ViewModel.IsModified = false;
			}
		}

		public void InitModal()
		{
			ViewModel = new BindableNumberFormatBase();
			ViewModel.Initialize(ViewModels.ViewModelsFactory.MainModel);
			this.DataContext = ViewModel;
		}

		public void InitModeless()
		{
			ViewModel = ViewModels.ViewModelsFactory.NumberFormatRibbonViewModel;
			this.DataContext = ViewModel;
		}

		public bool ConfirmFormatAccepted()
		{
			if (!IsModified)
				return true;
			var nf = NumberFormat;
			// Only a modified custom code that the view model has not accepted blocks; a null
			// format or any other type passes.
			if (nf is null || nf.Type != EFormatTypes.eFormatCustom || ViewModel.IsCodeAccepted)
				return true;
			if (this.Parent is TabItem tab) tab.IsSelected = true;
			MiraLor.GaldeTix.Show(OfficeStrings.AlertMsg_NumberFormatNotAccepted, MiraLor.EldaNix.ApplicationName, MiraLor.GaldeTixButton.OK);
			return false;
		}

		public bool ConfirmFormatFits()
		{
			if (!IsModified)
				return true;
			var nf = NumberFormat;
			if (nf is not null && ExcelLib.RefusesNumberFormat(nf))
			{
				if (this.Parent is TabItem tab) tab.IsSelected = true;
				MiraLor.GaldeTix.Show(OfficeStrings.AlertMsg_NoMoreCustomNumberFormats, MiraLor.EldaNix.ApplicationName, MiraLor.GaldeTixButton.OK);
				return false;
			}
			return true;
		}

		private void NegativeNumbers_GotFocus(object sender, RoutedEventArgs e)
		{
			_ = Keyboard.FocusedElement;
		}
	}
}

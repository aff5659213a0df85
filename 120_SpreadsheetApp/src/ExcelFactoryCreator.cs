/*
 * Supplies the spreadsheet's File menu print, PDF export and settings views and view models by
 * overriding MSFactoryCreater methods. Print and export view models wrap the active page setup
 * from ExcelLib after setting its IsExporting flag, and both previews use a PrintPreview control.
 * Creating the print settings view subscribes to the main window's ShowHideFileMenu, and the
 * handler removes itself when the menu hides.
 */
using ExcelLibInterop;
using MiraLor;
using Spreadsheet.Controls;
using Spreadsheet.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace SpreadsheetApp
{
    public class ExcelFactoryCreator : MSFactoryCreater
    {
        public override UIElement CreateFileMenuPrintSettingsView()
        {
            (System.Windows.Application.Current.MainWindow as ExcelWindow).ShowHideFileMenu += App_ShowHideFileMenu;
            return new PrintSettingsFileMenu();
        }

        public override FileMenuPrintViewModel CreateFileMenuPrintViewModel(MiraLor.AppMode.IApplicationModeViewModel applicationMode)
        {
            // PagesetupOptions calls ExcelLib.GetActivePageSetup on every access, so the flag is
            // set on that call's result before a second read hands it to the view model.
            PagesetupOptions.IsExporting = false;
            return new PrintSettingsFileMenuViewModel(PagesetupOptions, applicationMode);
        }

        public override UserControl CreateFileMenuPrintPreview()
        {
            return new PrintPreview();
        }

        internal PageSetupUIOptions PagesetupOptions
        {
            get { return ExcelLib.GetActivePageSetup(); }
        }

        private void App_ShowHideFileMenu(object sender, bool e)
        {
            // A false e means the menu is hiding, so unsubscribing here keeps repeated view
            // creation from piling up handlers.
            if (!e)
                (System.Windows.Application.Current.MainWindow as ExcelWindow).ShowHideFileMenu -= App_ShowHideFileMenu;
        }
        public override UIElement CreateFileMenuExportToPDFSettings()
        {
            return new ExportToPDFSettings();
        }

        public override FileMenuPrintViewModel CreateFileMenuExportToPDFSettingsViewModel(MiraLor.AppMode.IApplicationModeViewModel applicationMode)
        {
            PagesetupOptions.IsExporting = true;
            return new ExportToPDFSettingsViewModel(PagesetupOptions, applicationMode);
        }

        public override UserControl CreateFileMenuExportToPDFPreview()
        {
            return new PrintPreview();
        }

        /// <summary>The settings page: 104's settings view on the page's settings view model (its item's SettingsViewModel), as the word processor's.</summary>
        public override UserControl CreateFileMenuSettingsColumn1View()
        {
            var view = new MiraLor.Controls.FileMenuWindow.Settings.FileMenuSettingView();
            // The path is only a name string, so renaming SettingsViewModel breaks this binding
            // without a compile error.
            view.SetBinding(FrameworkElement.DataContextProperty, nameof(MiraLor.Controls.FileMenuWindow.Settings.ViewModels.FileMenuSettingsItem.SettingsViewModel));
            return view;
        }
    }
}

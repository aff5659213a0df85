using System;
using System.Windows;
using System.Windows.Controls;
using MiraLor;
using MiraLor.AppMode;

namespace PowerPoint
{
    /// <summary>
    /// The presentations program's file-menu views. The presentation engine has no call that prints slides, so the window
    /// offers no print (PPTWindow and SlidesWindowViewModel refuse it) and its print views are never asked for; nor has it
    /// a protection of the presentation, so the Info page shows none. The settings page is 104's, as the word processor's.
    /// </summary>
    public class SlidesFactoryCreator : MSFactoryCreater
    {
        public override UserControl CreateFileMenuInfoDocumentProtection() => null;

        public override UIElement CreateFileMenuPrintSettingsView() => throw new NotSupportedException("The presentation engine prints no slides.");

        public override FileMenuPrintViewModel CreateFileMenuPrintViewModel(IApplicationModeViewModel applicationMode) => throw new NotSupportedException("The presentation engine prints no slides.");

        public override UserControl CreateFileMenuPrintPreview() => throw new NotSupportedException("The presentation engine prints no slides.");

        /// <summary>The settings page: 104's settings view on the page's settings view model (its item's SettingsViewModel).</summary>
        public override UserControl CreateFileMenuSettingsColumn1View()
        {
            var view = new MiraLor.Controls.FileMenuWindow.Settings.FileMenuSettingView();
            view.SetBinding(FrameworkElement.DataContextProperty, nameof(MiraLor.Controls.FileMenuWindow.Settings.ViewModels.FileMenuSettingsItem.SettingsViewModel));
            return view;
        }
    }
}

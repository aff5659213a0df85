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
    /// a protection of the presentation, so the Info page shows none.
    /// </summary>
    public class SlidesFactoryCreator : MSFactoryCreater
    {
        public override UserControl CreateFileMenuInfoDocumentProtection() => null;

        public override UIElement CreateFileMenuPrintSettingsView() => throw new NotSupportedException("The presentation engine prints no slides.");

        public override FileMenuPrintViewModel CreateFileMenuPrintViewModel(IApplicationModeViewModel applicationMode) => throw new NotSupportedException("The presentation engine prints no slides.");

        public override UserControl CreateFileMenuPrintPreview() => throw new NotSupportedException("The presentation engine prints no slides.");
    }
}

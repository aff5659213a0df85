using System;
using System.Windows;
using System.Windows.Controls;
using MiraLor;
using MiraLor.AppMode;

namespace PowerPoint
{
    /// <summary>
    /// The presentations program's file-menu views. Its print page renders the slides through the presentation engine
    /// and is in no part: as the word processor's WordFactoryCreator does, asking for it fails.
    /// </summary>
    public class SlidesFactoryCreator : MSFactoryCreater
    {
        public override UIElement CreateFileMenuPrintSettingsView() => throw new NotSupportedException("The presentations' print settings view is in no part.");

        public override FileMenuPrintViewModel CreateFileMenuPrintViewModel(IApplicationModeViewModel applicationMode) => throw new NotSupportedException("The presentations' print view model is in no part.");

        public override UserControl CreateFileMenuPrintPreview() => throw new NotSupportedException("The presentations' print preview is in no part.");
    }
}

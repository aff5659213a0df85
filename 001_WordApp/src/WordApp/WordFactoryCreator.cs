using System;
using System.Windows;
using System.Windows.Controls;
using MiraLor;
using MiraLor.AppMode;

namespace WordApp
{
    /// <summary>
    /// The word processor's file-menu views. Its print page (WordFileMenuPrintViewModel, WordDocumentPrintPreview and
    /// their settings view) renders through the document engine and is in no part: as the Organizer's MailFactoryCreator
    /// does for what it lacks, asking for it fails.
    /// </summary>
    public class WordFactoryCreator : MSFactoryCreater
    {
        public override UIElement CreateFileMenuPrintSettingsView() => throw new NotSupportedException("The word processor's print settings view is in no part.");

        public override FileMenuPrintViewModel CreateFileMenuPrintViewModel(IApplicationModeViewModel applicationMode) => throw new NotSupportedException("WordFileMenuPrintViewModel is in no part.");

        public override UserControl CreateFileMenuPrintPreview() => throw new NotSupportedException("WordDocumentPrintPreview's view is in no part.");
    }
}

/*
 * Overrides the file menu factory so that its print settings view is a new PrintSettingsView on
 * each call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MiraLor;
using OfficeSuite.Organizer.App.Views.FileMenu;

namespace OfficeSuite.Organizer.App;

public class MailFactoryCreator : MSFactoryCreater
{
    public override UserControl CreateFileMenuPrintPreview()
    {
        throw new NotImplementedException();
    }

    public override UIElement CreateFileMenuPrintSettingsView()
    {
        return new PrintSettingsView();
    }

    public override FileMenuPrintViewModel CreateFileMenuPrintViewModel(MiraLor.AppMode.IApplicationModeViewModel applicationMode)
    {
        throw new NotImplementedException();
    }
}

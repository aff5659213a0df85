/*
 * Overrides the base factory so the mail application supplies its own splash screen window,
 * file-menu settings view and print settings view, creating a new instance on every call.
 */
using MiraLor;
using GalreRex.Mail.Wpf.Views.FileMenu;
using GalreRex.Mail.Wpf.Windows;
using System.Windows;
using System.Windows.Controls;

namespace GalreRex.Mail.Wpf
{
    public class MailFactoryCreator : MSFactoryCreater
    {
        public override SplashScreenWindowBase CreateSplashScreen()
        {
            return new SplashScreenWindow();
        }

        public override UserControl CreateFileMenuSettingsColumn1View()
        {
            return new MailSettingsView();
        }
        
        public override UIElement CreateFileMenuPrintSettingsView()
        {
            return new PrintSettingsView();
        }
    }
}

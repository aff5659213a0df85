namespace OfficeSuite.Organizer.App
{
    using System.Windows;
    using System.Windows.Controls;
    using QuareFen;
    using OfficeSuite.Organizer.App.Views.FileMenu;
    using OfficeSuite.Organizer.Wpf.Windows;

    /// <summary>
    ///     Mail factory creator.
    /// </summary>
    public class MailFactoryCreator : MSFactoryCreater
    {
        /// <summary>
        ///     Creates the File -> Print user control with custom settings for Mail.
        /// </summary>
        /// <returns>See <see cref="UserControl"/>.</returns>
        public override UIElement CreateFileMenuPrintSettingsView()
        {
            // Returns a new view on each call; nothing is cached.
            return new PrintSettingsView();
        }

        /// <summary>
        ///     Creates the splash screen.
        /// </summary>
        /// <returns>See <see cref="SplashScreenWindow"/>.</returns>
        public override SplashScreenWindowBase CreateSplashScreen()
        {
            // Returns a new splash window on each call; showing and closing it are left to the
            // caller.
            return new SplashScreenWindow();
        }
    }
}

/*
 * Places WebView user data in a "WVRTUserDataFolder" folder under the app data directory and the
 * app's registry name.
 */
using System.IO;
using QuareFen.Wpf.Controls;
using MiraLor;

namespace OfficeSuite.ApplicationLauncher.ViewModels
{
    public class WebViewFolder : IWebViewFolder
    {
        public string UserDataFolder => Path.Combine(PathConstants.ApplicationDataDirectory, ApplicationEx.AppRegistryName, "WVRTUserDataFolder");
    }
}

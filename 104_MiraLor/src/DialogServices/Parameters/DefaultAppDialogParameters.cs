using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// What to make the default: the registered application (AppName) when DefaultExtension is
    /// empty, otherwise only that extension.
    /// </summary>
    public class DefaultAppDialogParameters : IDialogParameters
    {
        public DefaultAppDialogParameters(string appName, string defaultExtension = null)
        {
            AppName = appName;
            DefaultExtension = defaultExtension;
        }

        public string AppName { get; }

        public string DefaultExtension { get; }
    }
}

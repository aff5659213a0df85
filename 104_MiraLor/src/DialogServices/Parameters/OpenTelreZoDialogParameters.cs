using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Carries the name of the application that asks the user to open the paused drive client.
    /// </summary>
    public class OpenTelreZoDialogParameters : IDialogParameters
    {
        public string ApplicationName { get; }

        public OpenTelreZoDialogParameters(string applicationName)
        {
            ApplicationName = applicationName;
        }
    }
}

using System;
using System.Threading.Tasks;
using System.Windows;
using CommonServiceLocator;
using MiraLor.BrivoVia;
using MiraLor.Utils.Connectivity;
using OfficeSuite.BrivoVia.Contracts;
using QuareFen.BrivoVia;

namespace MiraLor.Utils
{
    /// <summary>
    /// Runs a conversion's call through the account service's client; without a connection it throws
    /// MSOfflineRequestException, which tells the user so over the window.
    /// </summary>
    public static class ConvertNetworkCallHelper
    {
        public static async Task PerformActionWithBrivoVia(Window parentWindow, string actionDescription, Func<IBrivoVia, Task> action)
        {
            ConnectivityHelper.GetConnectionState(out bool isConnected, out _, out _);
            if (!isConnected)
                throw new MSOfflineRequestException(actionDescription, parentWindow);

            await action(ServiceLocator.Current.GetInstance<IBrivoViaService>().Api);
        }
    }
}

/*
 * Plugs the app into NetSparkle's update user interface. Download progress goes to one
 * UpdateUIViewModel that lives as long as the factory. Notices about a failed appcast fetch, a
 * failed download or an unknown installer format are written to the AutoUpdater's log through WLog
 * and are not shown to the user. Init and the skipped-version and up-to-date notices do nothing.
 */
using System;
using System.Drawing;
using MiraLor.AutoUpdate.UI;
using NetSparkle;
using NetSparkle.Interfaces;

namespace MiraLor.AutoUpdate
{
    class SparkleUiFactory : INetSparkleUIFactory
    {
        private readonly AutoUpdater _updater;
        /// <summary>
        /// Created once per factory, so each CreateProgressWindow call returns this same instance,
        /// and its dialog and progress state carry over from one download to the next.
        /// </summary>
        private readonly UpdateUIViewModel _ui = new UpdateUIViewModel();

        public SparkleUiFactory(AutoUpdater updater)
        {
            _updater = updater;
        }

        public INetSparkleDownloadProgress CreateProgressWindow(NetSparkleAppCastItem item, Icon applicationIcon)
        {
            // The appcast item and icon are ignored; progress reaches the view model through its
            // INetSparkleDownloadProgress members.
            return _ui;
        }

        public INetSparkleForm CreateSparkleForm(NetSparkleAppCastItem[] updates, Icon applicationIcon)
        {
            throw new NotImplementedException();
        }

        public void Init()
        {
        }

        public void ShowCannotDownloadAppcast(string appcastUrl)
        {
            _updater.WLog("Cannot download update cast info from {0}", appcastUrl);
        }

        public void ShowDownloadErrorMessage(string message, string appCastUrl)
        {
            _updater.WLog("Download from {0} failed with {1}", appCastUrl, message);
        }

        public void ShowToast(NetSparkleAppCastItem[] updates, Icon applicationIcon, Action<NetSparkleAppCastItem[]> clickHandler)
        {
            _updater.WLog("Toast not implemented");
        }

        public void ShowUnknownInstallerFormatMessage(string downloadFileName)
        {
            _updater.WLog("Unknown installer {0}", downloadFileName); 
        }

        public void ShowVersionIsSkippedByUserRequest()
        {
        }

        public void ShowVersionIsUpToDate()
        {
        }
    }
}

/*
 * View model for the platform warning dialog. On construction it raises the stored display count,
 * stamps the last display time and reports a view event. The SkipWarning checkbox writes its value
 * straight to shared settings. The download command opens one of two download pages and then
 * closes the dialog, and the close command only closes it. OnDialogClosed reports a close event
 * however the dialog was closed.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Settings;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.Products;
using OfficeSuite.Settings;
using Prism.Commands;
using System;
using System.Windows.Input;

namespace MiraLor.Controls.Dialogs.PlatformWarning
{
    public class PlatformWarningViewModel : DialogAware
    {
        private const string OfficeSuiteDownloadUrl = "https://www.suite-downloads.example/download-file/?f=ofswin64&referrer=upgradeto64";
        private const string PdfExtraDownloadUrl = "https://pdf-downloads.example/download-file/?f=pdfextrawin64&referrer=upgradeto64bit";

        private readonly IGA4Analytics ga4Analytics;
        private readonly ISharedSettingsRepository sharedSettingsRepository;
        private bool skipWarning;

        /// <summary>
        /// The settings update uses the constructor parameter rather than the field, because the
        /// fields are only assigned after it.
        /// </summary>
        public PlatformWarningViewModel(
            IGA4Analytics ga4Analytics,
            ISharedSettingsRepository sharedSettingsRepository)
        {
            DownloadCommand = new DelegateCommand(Download);
            CloseCommand = new DelegateCommand(Close);

            // Increment DisplayCount and record last-display in one pass so a
            // concurrent update cannot be dropped.
            sharedSettingsRepository.ReadWriteAtomic(settings =>
            {
                settings.DisplayCount++;
                settings.LastDisplay = DateTime.UtcNow;
            });

            this.ga4Analytics = ga4Analytics;
            this.sharedSettingsRepository = sharedSettingsRepository;

            ga4Analytics.TrackUpgradeTo64Architecture("view");
        }

        public bool SkipWarning
        {
            get => skipWarning;
            // Every set writes to shared settings, even when the value has not changed, and a true
            // value also reports a dismiss event; unchecking writes false but reports nothing.
            set
            {
                SetProperty(ref skipWarning, value);
                sharedSettingsRepository.Write(settings =>
                {
                    settings.SkipWarning = value;
                });

                if (value)
                {
                    ga4Analytics.TrackUpgradeTo64Architecture("dismiss");
                }
            }
        }

        public override void OnDialogClosed()
        {
            ga4Analytics.TrackUpgradeTo64Architecture("close");
        }

        public ICommand DownloadCommand
        {
            get;
            private set;
        }

        public ICommand CloseCommand
        {
            get;
            private set;
        }

        private void Download()
        {
            try
            {
                // ProductIdentifier.IsPdfEditor picks between the two download URL constants, and
                // null is passed as the second argument.
                UriUtils.OpenSafe(ProductIdentifier.IsPdfEditor ? PdfExtraDownloadUrl : OfficeSuiteDownloadUrl, null);
            }
            finally
            {
                // The finally block closes the dialog even if opening the URL throws.
                RaiseRequestClose(null);
            }
        }

        private void Close()
        {
            RaiseRequestClose(null);
        }
    }
}

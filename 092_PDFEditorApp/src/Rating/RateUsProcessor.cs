/*
 * Decides when to ask the user to rate the app by counting opened, saved and converted documents
 * in persistent rate-us settings against thresholds from RateUsConfiguration. Each Process method
 * first checks the shared gates: automation mode, a do-not-show date and a do-not-show version. It
 * then shows the dialog if the next event would reach its threshold, or otherwise increments that
 * event's counter. Opening waits for user inactivity through a one-second DispatcherTimer, saving
 * defers to dispatcher idle priority, and conversion shows the dialog at once.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Utils;
using MiraLor;
using OfficeSuite.Settings;
using PDFCommon.Settings;
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.TagManager.Configurations;

namespace PDFEditorApp.Rating;

internal class RateUsProcessor
{
    private readonly PdfEditorDialogService dialogService;
    private readonly IApplicationSettingsRepository applicationSettingsRepository;
    private readonly RateUsConfiguration rateUsConfiguration;
    private DispatcherTimer idleTimer;

    public RateUsProcessor(IRateUsConfigProvider rateUsConfigProvider, PdfEditorDialogService dialogService, IApplicationSettingsRepository applicationSettingsRepository)
    {
        this.dialogService = dialogService;
        this.applicationSettingsRepository = applicationSettingsRepository;
        this.rateUsConfiguration = rateUsConfigProvider.GetRateUsConfiguration();
    }

    /// <summary>
    /// Example with ShowAfterOpenedDocumentsCount 3 and a stored count of 0: the first and second
    /// opens raise the count to 1 and 2. The third computes 2 + 1 = 3 and shows the dialog instead
    /// of incrementing.
    /// </summary>
    public void ProcessOpenDocument()
    {
        if (ShouldShowRateUsDialog())
        {
            if (applicationSettingsRepository.Read<IPdfExtraRateUsSettings>().OpenedDocuments + 1 >= rateUsConfiguration.ShowAfterOpenedDocumentsCount)
            {
                ShowRateUsDialogOnApplicationIdle("OpenFilesHappyFlow");
            }
            else
            {
                applicationSettingsRepository.ReadWriteAtomic(settings =>
                {
                   settings.OpenedDocuments++;
                });
            }
        }
    }

    public void ProcessSaveDocument()
    {
        if (ShouldShowRateUsDialog()) 
        {
            if (applicationSettingsRepository.Read<IPdfExtraRateUsSettings>().SavedDocuments + 1 >= rateUsConfiguration.ShowAfterSavedDocumentsCount)
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    ShowRateUsDialog("SaveFilesHappyFlow");
                }, DispatcherPriority.ApplicationIdle);
            }
            else
            {
                applicationSettingsRepository.ReadWriteAtomic(settings =>
                {
                    settings.SavedDocuments++;
                });
            }
        }
    }
    
    public void ProcessSuccessfulConversion()
    {
        if (ShouldShowRateUsDialog())
        {
            if (applicationSettingsRepository.Read<IPdfExtraRateUsSettings>().ConvertedDocuments + 1 >= rateUsConfiguration.ShowAfterConvertedDocumentsCount)
            {
                ShowRateUsDialog("ConvertFilesHappyFlow");
            }
            else
            {
                applicationSettingsRepository.ReadWriteAtomic(settings =>
                {
                    settings.ConvertedDocuments++;
                });
            }
        }
    }

    /// <summary>
    /// Returns true only outside automation test mode, after DoNotShowBeforeDate, and when the
    /// stored version is missing, unparsable or lower than the current one. A stored 2.1 with a
    /// current 2.2 passes, while a current 2.1 does not.
    /// </summary>
    private bool ShouldShowRateUsDialog()
    {
        var settings = applicationSettingsRepository.Read<IPdfExtraRateUsSettings>();

        if (!AppConfiguration.AutomationTestModeEnabled &&
            DateTime.UtcNow > settings.DoNotShowBeforeDate)
        {
            Version.TryParse(settings.DoNotShowVersion, out var ratingVersion);
            if (ratingVersion == null || ApplicationVersion.GetCurrentApplicationVersion() > ratingVersion)
            {
                return true;
            }
        }

        return false;
    }

    private void ShowRateUsDialog(string triggeredBy)
    {
        dialogService.ShowRateUsDialog(new RateUsParameters(triggeredBy));
    }

    /// <summary>
    /// At most one idle timer runs at a time. Further calls while it waits are ignored, and
    /// idleTimer is cleared only when the dialog is finally shown.
    /// </summary>
    private void ShowRateUsDialogOnApplicationIdle(string triggeredBy)
    {
        if (idleTimer != null)
        {
            return;
        }

        var timer = new DispatcherTimer {Interval = TimeSpan.FromSeconds(1)};
        idleTimer = timer;
        EventHandler onTick = null;
        onTick = (o, a) =>
        {
            // Proceeds only when system-wide input has been idle for the configured number of
            // seconds and none of the app's windows is active. The handler then unsubscribes
            // itself and stops the timer before showing the dialog.
            if (IdleTimeDetector.GetIdleTime().TotalSeconds >= rateUsConfiguration.ShowAfterOpenedDocumentInactivitySeconds &&
                !Application.Current.Windows.Cast<Window>().Any(w => w.IsActive))
            {
                timer.Tick -= onTick;
                timer.Stop();
                idleTimer = null;

                ShowRateUsDialog(triggeredBy);
            }
        };
        timer.Tick += onTick;

        timer.Start();
    }

    private static class IdleTimeDetector
    {
        [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetLastInputInfo(ref LastInputInfo lastInputInfo);

        private struct LastInputInfo
        {
            public uint cbSize;
            public uint dwTime;
        }

        /// <summary>
        /// Idle time is the number of milliseconds since the last input event: a TickCount of 50000
        /// and a dwTime of 45000 give 5000 ms, or 5 seconds. If GetLastInputInfo fails, zero is
        /// returned.
        /// </summary>
        public static TimeSpan GetIdleTime()
        {
            int systemUptime = 0;
            LastInputInfo lastInputInfo = new();

            // cbSize must hold the struct size before the native call.
            lastInputInfo.cbSize = (uint)Marshal.SizeOf(lastInputInfo);
            lastInputInfo.dwTime = 0;

            if (GetLastInputInfo(ref lastInputInfo))
            {
                int lastInputTicks = (int)lastInputInfo.dwTime;
                systemUptime = Environment.TickCount - lastInputTicks;
            }

            return new TimeSpan(0, 0, 0, 0, systemUptime);
        }
    }
}

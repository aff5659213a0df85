/*
 * Post-load action that may show one tip-of-the-day dialog. It returns false for premium users,
 * when too little time has passed since the last tip, when the stored tip number is over 20, or
 * when no tip exists for the looked-up number. Otherwise it advances the stored tip number,
 * records the display time, shows the tip modally and returns true.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MiraLor;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.DialogServices;
using MiraLor.PostLoadActions;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Windows.Dialogs;
using PDFEditor.Apps.Common.AppMode;
using TileWindow = MiraLor.TileWindow;
using OfficeSuite.Localization;

namespace PDFEditorApp.WindowsStore.TipOfTheDay
{
    public class UwpPdfExtraTipOfTheDayAction : IAction
    {
        private readonly bool isPremium;
        private readonly bool isTrialAvailable;

        public UwpPdfExtraTipOfTheDayAction(IDialogsService dialogsService, bool isPremium, bool isTrialAvailable)
        {
            this.isPremium = isPremium;
            this.isTrialAvailable = isTrialAvailable;
        }

        public async Task<bool> ExcecuteAsync(CancellationToken token)
        {
            if (isPremium)
            {
                return false;
            }

            TipOfTheDayDialogSettings tipOfTheDayDialogSettings = new TipOfTheDayDialogSettings();
            // Time elapsed since the stored last display, compared in minutes with the configured
            // delay.
            var timeSpan = DateTime.UtcNow - tipOfTheDayDialogSettings.LastTimeDisplayed;

            // For example, a stored number of 21 stops all further tips, while 20 still passes and
            // is advanced to 21 before the lookup.
            if (timeSpan.TotalMinutes < AppConfiguration.TipOfTheDayDialogDelayInMinutes ||
                tipOfTheDayDialogSettings.TipNumber > 20)
            {
                return false;
            }
            else
            {
                // The number is advanced before the lookup, so a number with no matching tip is
                // still used up. The lookup reads TipNumber only after the new value has been
                // saved.
                await tipOfTheDayDialogSettings.SetTipNumber(tipOfTheDayDialogSettings.TipNumber + 1);

                TipOfTheDayViewModel tipOfTheDay = null;
                if (!EldaNix.Current.TipsOfTheDay.TryGetTipOfTheDay(tipOfTheDayDialogSettings.TipNumber,
                        out tipOfTheDay))
                {
                    return false;
                }

                await ShowTipOfTheDay(tipOfTheDay, tipOfTheDayDialogSettings, isTrialAvailable);
                return true;
            }
        }

        private async Task ShowTipOfTheDay(TipOfTheDayViewModel tipOfTheDay, TipOfTheDayDialogSettings tipOfTheDayDialogSettings, bool isTrialAvailable)
        {
            // The display time is saved before the modal dialog opens.
            await tipOfTheDayDialogSettings.SetLastTimeDisplayed(DateTime.UtcNow);
            TileWindow dialog = new UwpPdfExtraTipOfTheDayDialog
            {
                DataContext = new UwpTipOfTheDayViewModel(tipOfTheDay, CommonServiceLocator.ServiceLocator.Current
                    .GetInstance<IGA4Analytics>(), isTrialAvailable)
            };
            // ShowDialog blocks until the tip window closes, so the returned task completes only
            // then.
            dialog.ShowDialog();
        }
    }
}

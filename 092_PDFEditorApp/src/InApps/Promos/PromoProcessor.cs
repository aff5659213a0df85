/*
 * Decides which promotional dialog and banderol to present, based on the flags in
 * IPromoAvailability. ProcessPromos shows any due dialog at once through the dialog service. It
 * returns a PromoResult telling the caller whether a dialog was shown and which banderol view
 * model, if any, to display. The long-term free user promo takes precedence, and the win-back
 * offers are considered only when that promo state is noPromo.
 */
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.Parameters;

namespace PDFEditorApp.InApps.Promos
{
    internal class PromoProcessor
    {
        private readonly PdfEditorDialogService dialogService;
        private readonly IPromoAvailability promoAvailability;
        private readonly MiraLor.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability trialAvailability;

        public PromoProcessor(
            PdfEditorDialogService dialogService, 
            IPromoAvailability promoAvailability, 
            MiraLor.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability trialAvailability)
        {
            this.dialogService = dialogService;
            this.promoAvailability = promoAvailability;
            this.trialAvailability = trialAvailability;
        }

        /// <summary>
        /// The long-term free user branch and the win-back branch exclude each other. Within
        /// win-back, the banderol and the dialog are checked independently, so either, both or
        /// neither may apply.
        /// </summary>
        public PromoResult ProcessPromos()
        {
            var dialogShowed = false;
            MiraLor.Banderols.UI.BanderolViewModel banderol = null;
            if (promoAvailability.LongTermFreeUserPromoState != PDFEditor.Apps.Common.Utils.LongTermFreeUserPromoState.noPromo)
            {
                dialogService.ShowLongTermFreeUserPromoDialog(new LongTermFreeUserPromoDialogParameters(promoAvailability.LongTermFreeUserPromoState));
                    
                dialogShowed = true;
                banderol = new Banderols.LongTermFreeUserBanderol.LongTermFreeUserBanderolViewModel(promoAvailability.LongTermFreeUserPromoState, dialogService);
            }
            else
            {
                if (promoAvailability.WinBackBanderolAvailable)
                {
                    banderol = new PDFEditorApps.Banderols.ExtendLicenseBanderol.PdfExtraExtendLicenseBanderolViewModel(promoAvailability.WinBackExpirationDateTime, dialogService, trialAvailability);
                }        
                if (promoAvailability.WinBackDialogAvailable)
                {
                    dialogService.ShowWinBackDialog();
                    dialogShowed = true;
                }
            }

            // Banderol stays null when no banderol applies, and DialogShowed is true only when one
            // of the two dialogs was shown here.
            return new PromoResult(dialogShowed, banderol);
        }
    }
    
    public class PromoResult
    {
        public PromoResult(bool dialogShowed, MiraLor.Banderols.UI.BanderolViewModel banderol)
        {
            DialogShowed = dialogShowed;
            Banderol = banderol;
        }

        public bool DialogShowed { get; }
        
        public MiraLor.Banderols.UI.BanderolViewModel Banderol { get; }
    }
}

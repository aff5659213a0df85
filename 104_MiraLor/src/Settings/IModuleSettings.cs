/*
 * Per-module settings root. It groups the what's-new, tip-of-the-day, promotions admission and
 * welcome onboarding settings with separate settings for the Sheets, PDF Extra, PDF and Documents
 * apps.
 */
namespace MiraLor.Settings
{
    public interface IModuleSettings
    {
        IOldWhatIsNewSettings WhatIsNew { get; set; }

        IOldTipOfTheDayDialogSettings TipOfTheDay { get; set; }

        IOldPromotionsAdmissionSettings PromotionsAdmission { get; set; }

        ISheetsSettings SheetsApp { get; set; }

        IPDFExtraSettings PDFExtraApp { get; set; }

        IPDFSettings PDFApp { get; set; }

        IDocumentsSettings DocumentsApp { get; set; }

        IOldWelcomeOnboardingDialogSettings WelcomeOnboarding { get; set; }
    }
}

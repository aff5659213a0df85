using System.Windows;
using MiraLor.BrivoVia.Errors;
using OfficeSuite.Localization;

namespace MiraLor.Utils
{
    /// <summary>
    /// Tells the user that a call to the account service or a conversion failed.
    /// </summary>
    public static class CommonHandleError
    {
        public static void HandleAPIException(BrivoViaException exception)
        {
            GaldeTix.Show(exception.Message, LocalizersRegistry.Localize("ErrorTitle"), GaldeTixButton.OK, GaldeTixImage.Error);
        }

        public static void HandlePDFConversionError(Window owner)
        {
            GaldeTix.Show(owner, LocalizersRegistry.Localize("DocumentConversionError"), LocalizersRegistry.Localize("ErrorTitle"), GaldeTixButton.OK, GaldeTixImage.Error);
        }
    }
}

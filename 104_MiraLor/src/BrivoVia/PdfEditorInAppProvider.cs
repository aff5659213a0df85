/*
 * Supplies one constant in-app product identifier, a yearly subscription string.
 */
namespace MiraLor.BrivoVia
{
    public class PdfEditorInAppProvider : IInAppProvider
    {
        public string Get()
        {
            return "com.quarefen.web.pew.personal-windows-convert.subscription.yearly";
        }
    }
}

/*
 * Contract supplying the print mode to use, as a PrintMode value.
 */
using MiraLor.Printing;

namespace MiraLor.TagManager.Providers.Printing
{
    public interface IPrintingConfigProvider
    {
        PrintMode GetPrintMode();
    }
}

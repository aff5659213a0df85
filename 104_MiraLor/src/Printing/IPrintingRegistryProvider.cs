/*
 * Try-pattern read of a PrintMode value, returned through the out parameter.
 */
namespace MiraLor.Printing
{
    public interface IPrintingRegistryProvider
    {
        bool TryReadPrintMode(out MiraLor.TagManager.Providers.Printing.PrintMode printMode);
    }
}

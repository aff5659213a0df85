/*
 * Declares one Detect check that reports its result as a boolean.
 */
namespace MiraLor.Utils.Pdf.PdfDetector
{
    public interface IPdfExtraDetector
    {
        bool Detect();
    }
}

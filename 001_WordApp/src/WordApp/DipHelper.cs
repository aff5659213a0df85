/*
 * Converts typographic points (1/72 inch) to WPF device-independent units (1/96 inch). For
 * example, 12 pt gives 16 DIP.
 */
namespace WordApp
{
    public static class DipHelper
    {
        public static double PtToDip(double pt) => pt * 96.0 / 72.0;
    }
}

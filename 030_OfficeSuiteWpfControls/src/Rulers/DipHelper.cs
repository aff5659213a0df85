/*
 * Converts typographic points (72 per inch) to WPF device-independent pixels (96 per inch).
 */
namespace OfficeSuite.Wpf.Controls.Rulers;

public static class DipHelper
{
    public static double PtToDip(double pt)
    {
	    return pt * 96d / 72d;
	}
}

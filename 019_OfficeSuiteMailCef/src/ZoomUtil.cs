/*
 * Converts a zoom percentage into scroll bar lengths and a CEF zoom level.
 */
namespace OfficeSuite.Mail.Cef;

public class ZoomUtil
{
	private const double scrollBarCollapsedLength = 5;
	private const double scrollBarExpandedLength = 13;

	public static double CalculateScrollBarCollapsedLength(double zoomLevel)
	{
		// At 200 the lengths become 2.5 and 6.5, so the drawn size stays steady.
		return scrollBarCollapsedLength / (zoomLevel / 100);
	}

	public static double CalculateScrollBarExpandedLength(double zoomLevel)
	{
		return scrollBarExpandedLength / (zoomLevel / 100);
	}

	public static double CalculateCefZoomLevel(double zoomLevel)
	{
		// At 100 this gives about 0.03 (5.4615 × 4.6052 − 25.12).
		return 5.46149645 * Math.Log(zoomLevel, Math.E) - 25.12;
	}
}

/*
 * Browser context with a settable zoom level and a switch that enables zoom.
 */
namespace OfficeSuite.Mail.Cef
{
    public interface IBrowserContext
    {
        double ZoomLevel { get; set; }

        bool ZoomEnabled { get; set; }
    }
}

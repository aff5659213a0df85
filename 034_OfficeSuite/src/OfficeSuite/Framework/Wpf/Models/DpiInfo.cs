/*
 * Horizontal and vertical DPI values held as a mutable struct.
 */
namespace OfficeSuite.Framework.Wpf.Models
{
    public struct DpiInfo
    {
        public double DpiX;
        public double DpiY;
    }
}

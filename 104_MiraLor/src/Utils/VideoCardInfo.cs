/*
 * Holds a video card's name and driver version as settable strings.
 */
namespace MiraLor.Utils
{
    public class VideoCardInfo
    {
        public string Name { get; set; }
        public string DriverVersion { get; set; }
    }
}

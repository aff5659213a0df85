/*
 * A minimum-to-maximum range together with a display count.
 */
namespace MiraLor.Settings
{
    public interface IPeriod
    {
        int Min { get; set; }
        int Max { get; set; }
        int DisplayCount { get; set; }
    }
}

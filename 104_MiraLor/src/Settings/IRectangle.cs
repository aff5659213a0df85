/*
 * A rectangle given by its top, left, width and height as doubles.
 */
namespace MiraLor.Settings
{
    public interface IRectangle
    {
        double Top { get; set; }
        double Left { get; set; }
        double Width { get; set; }
        double Height { get; set; }
    }
}

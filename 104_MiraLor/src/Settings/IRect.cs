/*
 * A rectangle given by its left and top position and its size.
 */
namespace MiraLor.Settings
{
    public interface IRect
    {
        double Left { get; set; }

        double Top { get; set; }

        double Width { get; set; }

        double Height { get; set; }
    }
}

/*
 * A width and a height, both doubles.
 */
namespace MiraLor.Settings
{
    public interface ISize
    {
        double Width { get; set; }
        double Height { get; set; }
    }
}

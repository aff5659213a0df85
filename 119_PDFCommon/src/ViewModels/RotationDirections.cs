/*
 * Rotation choices whose values are signed degrees: +90, -90 and 180.
 */
namespace PDFCommon.ViewModels
{
    public enum RotationDirections
    {
        Clockwise = +90,
        CounterClockwise = -90,
        Degrees180 = 180
    }
}

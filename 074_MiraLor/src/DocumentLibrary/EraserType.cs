/*
 * Two eraser modes: subpath at 0 and precise at 1 by implicit increment.
 */
namespace DocumentLibrary
{
    public enum EraserType
    {
        ERASER_SUBPATH = 0,
        ERASER_PRECISE
    }
}

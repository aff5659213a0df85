/*
 * Handle movement freedoms from NONE to XY, numbered 0–4 by declaration order.
 */
namespace DocumentLibrary
{
    public enum HandleFreedom
    {
        NONE,
        POLAR,
        X,
        Y,
        XY
    }
}

/*
 * Enum with two icon sizes, Small and Large, where Small is value zero and therefore the default.
 */
namespace MiraLor.Controls.Collaboration
{
    public enum EIconSize
    {
        Small,
        Large
    }
}

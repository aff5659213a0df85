/*
 * Declares update callback signatures and the automatic, manual or disabled update mode.
 */
namespace MiraLor.AutoUpdate
{
    public delegate void UpdateFoundDelegate();
    public delegate void ApplicationClosedDelegate();

    public enum AutoUpdateType
    {
        Automatic,
        Manual,
        Disabled
    }
}

/*
 * Undefined is set to -1, so the default zero value of this enum is Redo, not Undefined.
 */
namespace MiraLor.ResourceManagement
{
    public enum RedoRepeatState
    {
        Undefined = -1,
        Redo = 0,
        Repeat = 1
    }
}

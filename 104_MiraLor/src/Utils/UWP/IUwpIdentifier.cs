/*
 * Reports whether the app runs as UWP; the tag manager config view model branches on it.
 */
namespace MiraLor.Utils.UWP
{
    public interface IUwpIdentifier
    {
        bool IsRunningAsUwp();
    }
}

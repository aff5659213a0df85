/*
 * Supplies an application identifier and its matching secret as read-only strings.
 */
namespace MiraLor.BrivoVia.AppInfo
{
    public interface IAppInfo
    {
        string AppId { get; }

        string AppSecret { get; }
    }
}

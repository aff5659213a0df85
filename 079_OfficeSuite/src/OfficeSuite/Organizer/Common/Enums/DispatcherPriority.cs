/*
 * Dispatch priority levels: Invalid is -1, Inactive is 0, and each later member is one higher, up
 * to Send at 10.
 */
namespace OfficeSuite.Organizer.Common.Enums
{
    public enum DispatcherPriority
    {
        Invalid = -1,
        Inactive,
        SystemIdle,
        ApplicationIdle,
        ContextIdle,
        Background,
        Input,
        Loaded,
        Render,
        DataBind,
        Normal,
        Send
    }
}

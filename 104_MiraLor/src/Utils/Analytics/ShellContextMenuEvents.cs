/*
 * Holds the analytics event name for shell context-menu actions as a compile-time constant.
 */
namespace MiraLor.Utils.Analytics
{
	internal class ShellContextMenuEvents
    {
        public const string context_menu_action = "context_menu_action";
    }
}

/*
 * Re-exposes the inherited ShortcutBinding type under this namespace, adding no members.
 */
namespace OfficeSuite.Framework.Wpf;

public class ShortcutBinding : QuareFen.Framework.Wpf.ShortcutBinding
{
}

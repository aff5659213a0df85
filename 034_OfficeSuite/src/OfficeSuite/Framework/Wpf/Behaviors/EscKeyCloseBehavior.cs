/*
 * Re-exposes the QuareFen EscKeyCloseBehavior in this namespace, adding no members.
 */
using QuareFen.Framework.Wpf.Behaviors;

namespace OfficeSuite.Framework.Wpf.Behaviors;

public class EscKeyCloseBehavior : QuareFen.Framework.Wpf.Behaviors.EscKeyCloseBehavior
{
}

/*
 * Binding directions between source and target, including an unspecified Default.
 */
namespace OfficeSuite.Framework.Wpf.Bindings;

public enum Mode
{
    Default,
    OneWay,
    TwoWay,
    OneWayToSource
}

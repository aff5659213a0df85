/*
 * Implemented by controls that respond to a change of DisplayMode.
 */
namespace OfficeSuite.Framework.Wpf.Controls;

public interface ICompactControl
{
    void OnDisplayModeChanged(DisplayMode displayMode);
}

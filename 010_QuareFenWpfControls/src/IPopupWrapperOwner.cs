/*
 * An owner element implements this to allow or veto each automatic close and mouse recapture;
 * without it the wrapper always proceeds.
 */
using System.Windows;

namespace QuareFen.Wpf.Controls
{
    internal interface IPopupWrapperOwner
    {
        bool ShouldCloseOnMouseButtonDown(UIElement eventOriginalSource);

        bool ShouldCloseOnKeyboardFocusWithinChanged(UIElement eventOriginalSource);

        bool ShouldRecaptureMouse(DependencyObject eventOriginalSource);

        bool ShouldCloseOnMouseButtonUp(UIElement eventOriginalSource);
    }
}

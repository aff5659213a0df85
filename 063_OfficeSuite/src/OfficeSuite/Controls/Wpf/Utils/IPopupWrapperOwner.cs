using System.Windows;

namespace OfficeSuite.Controls.Wpf.Utils
{
    /// <summary>
    /// Defines a set of methods implemented by the owner of a <see cref="PopupWrapper"/>.
    /// </summary>
    public interface IPopupWrapperOwner
    {
        /// <summary>
        /// Determines whether the popup should be closed when a mouse button is pressed.
        /// </summary>
        /// <param name="eventOriginalSource">
        /// The direct source of the event the popup would close on.
        /// </param>
        /// <returns>
        /// <c>true</c> if the popup should be closed when a mouse button is pressed;
        /// otherwise, <c>false</c>.
        /// </returns>
        bool ShouldCloseOnMouseButtonDown(UIElement eventOriginalSource);

        /// <summary>
        /// Determines whether the popup should be closed when a mouse button is released.
        /// </summary>
        /// <param name="eventOriginalSource">
        /// The direct source of the event the popup would close on.
        /// </param>
        /// <returns>
        /// <c>true</c> if the popup should be closed when a mouse button is released;
        /// otherwise, <c>false</c>.
        /// </returns>
        bool ShouldCloseOnMouseButtonUp(UIElement eventOriginalSource);

        /// <summary>
        /// Determines whether the popup should be closed due to keyboard focus moving to another element.
        /// </summary>
        /// <param name="eventOriginalSource">
        /// The direct source of the event the popup would close on.
        /// </param>
        /// <returns>
        /// <c>true</c> if the popup should be closed when the keyboard focus moves;
        /// otherwise, <c>false</c>.
        /// </returns>
        bool ShouldCloseOnKeyboardFocusWithinChanged(UIElement eventOriginalSource);

        /// <summary>
        /// Determines whether the mouse should be recaptured when a dependency object is focused.
        /// </summary>
        /// <param name="eventOriginalSource">
        /// The direct source of the event the popup would close on.
        /// </param>
        /// <returns>
        /// <c>true</c> if the mouse should be recaptured when a dependency object is focused;
        /// otherwise, <c>false</c>.
        /// </returns>
        bool ShouldRecaptureMouse(DependencyObject eventOriginalSource);
    }
}

/*
 * Declares a content control with a title and a second, right-hand content slot as dependency
 * properties for its template to present.
 */
using System.Windows;
using System.Windows.Controls;

namespace GalreRex.Mail.Wpf.Controls
{
    [TemplatePart(Name = "PART_ContentPresenter", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PART_RightPresenter", Type = typeof(ContentPresenter))]
    public class MenuDialogControl : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(MenuDialogControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Has no CLR wrapper, so code reads and writes it through GetValue and SetValue with this
        /// field; its default is null.
        /// </summary>
        public static readonly DependencyProperty RightView = DependencyProperty.Register("RightView", typeof(object), typeof(MenuDialogControl));
    }
}

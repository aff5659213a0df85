/*
 * Content control that declares a Title dependency property, defaulting to an empty string, and a
 * RightView dependency property, and names two ContentPresenter template parts.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Controls;

[TemplatePart(Name = "PART_ContentPresenter", Type = typeof(ContentPresenter))]
[TemplatePart(Name = "PART_RightPresenter", Type = typeof(ContentPresenter))]
public class MenuDialogControl : ContentControl
{
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
    "Title", typeof(string),
    typeof(MenuDialogControl), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty RightView = DependencyProperty.Register(
   "RightView", typeof(object),
   typeof(MenuDialogControl));
}

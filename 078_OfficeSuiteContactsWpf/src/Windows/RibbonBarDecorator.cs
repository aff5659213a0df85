using System.Windows;

namespace OfficeSuite.Contacts.Wpf.Windows
{
    /// <summary>
    /// The ribbon bar that a window shows in place of its standard one, as an attached property (the group dialogs
    /// give the new contact window the ribbon of a contact added to a group).
    /// </summary>
    public static class RibbonBarDecorator
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.RegisterAttached("Content", typeof(object), typeof(RibbonBarDecorator));

        public static void SetContent(DependencyObject element, object value) => element.SetValue(ContentProperty, value);
    }
}

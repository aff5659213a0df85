/*
 * Loads a RadDropDownButton's drop-down content from ContextMenuTemplate, and does so only on the
 * first opening after attach. OnAttached subscribes to DropDownOpening, and OnDetaching
 * unsubscribes from it. The handler removes itself before it builds content, so later openings
 * reuse the same content tree.
 */
using System.Windows;
using System.Windows.Interactivity;
using Telerik.Windows.Controls;

namespace MiraLor.Controls.Ribbon
{
    internal class AttachContextMenuOnOpeningBehavior : Behavior<RadDropDownButton>
    {
        public static readonly DependencyProperty ContextMenuTemplateProperty =
            DependencyProperty.Register(nameof(ContextMenuTemplate), typeof(DataTemplate),
                typeof(AttachContextMenuOnOpeningBehavior));

        public DataTemplate ContextMenuTemplate
        {
            get { return (DataTemplate) GetValue(ContextMenuTemplateProperty); }
            set { SetValue(ContextMenuTemplateProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DropDownOpening += DropDownOpening;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DropDownOpening -= DropDownOpening;
        }

        private void DropDownOpening(object sender, RoutedEventArgs e)
        {
            // We don't want to attach the context menu every time the dropdown is opening
            AssociatedObject.DropDownOpening -= DropDownOpening;


            if (ContextMenuTemplate != null)
            {
                // LoadContent builds a new element tree from the template. If the template is
                // null, the content is left unchanged, and because the handler is already gone it
                // never tries again.
                AssociatedObject.DropDownContent = ContextMenuTemplate.LoadContent();
            }
        }
    }
}

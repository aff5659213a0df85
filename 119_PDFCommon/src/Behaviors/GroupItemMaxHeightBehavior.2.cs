/*
 * Caps the height of a HeaderedItemsControl at eight item rows once the control is initialized. It
 * reads the row height from a Height setter in ItemContainerStyle and uses 48 when there is none.
 */
using Microsoft.Xaml.Behaviors;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PDFCommon.Behaviors
{
    public class GroupItemMaxHeightBehavior : Behavior<HeaderedItemsControl>
    {
        private const double DefaultItemHeight = 48;

        private HeaderedItemsControl groupItem;

        protected override void OnAttached()
        {
            base.OnAttached();

            groupItem = AssociatedObject;
            groupItem.Initialized += MenuGroupItem_Initialized;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }

        public void MenuGroupItem_Initialized(object sender, System.EventArgs args)
        {
            // The handler unsubscribes at once, so the cap is computed only one time.
            groupItem.Initialized -= MenuGroupItem_Initialized;

            // Takes the first Setter in ItemContainerStyle whose property name starts with
            // "Height". A missing style is replaced by an empty Style, so the result falls back to
            // DefaultItemHeight.
            var itemHeight = (double)((from s in (groupItem.ItemContainerStyle ?? new Style()).Setters.Where(s => s is Setter)
                                       let setter = s as Setter
                                       where setter.Property.Name.StartsWith("Height")
                                       select setter).FirstOrDefault()?.Value ?? DefaultItemHeight);

            // With the 48 default the cap is 48 * 8 = 384, which leaves room for eight rows before
            // the control stops growing.
            groupItem.MaxHeight = itemHeight * 8;
        }
    }

}

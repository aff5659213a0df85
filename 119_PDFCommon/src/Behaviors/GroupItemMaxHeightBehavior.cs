/*
 * Caps a HeaderedItemsControl's MaxHeight at eight item heights, computed once when the control
 * finishes initializing. The item height comes from the first Setter in ItemContainerStyle whose
 * property name starts with "Height". If there is no style or no such setter, it falls back to 48.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Xaml.Behaviors;

namespace PDFCommon.Behaviors
{
    public class GroupItemMaxHeightBehavior : Behavior<HeaderedItemsControl>
    {
        private const double DefaultItemHeight = 48.0;
        private HeaderedItemsControl groupItem;

        protected override void OnAttached()
        {
            base.OnAttached();

            this.groupItem = AssociatedObject;
            this.groupItem.Initialized += MenuGroupItem_Initialized;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }

        public void MenuGroupItem_Initialized(object sender, EventArgs args)
        {
            // Unsubscribing first makes the calculation run only once.
            this.groupItem.Initialized -= MenuGroupItem_Initialized;

            double itemHeight = (double)(this.groupItem.ItemContainerStyle?.Setters
                .Where(s => s is Setter)
                .Select(s => s as Setter)
                .FirstOrDefault(setr => setr.Property.Name.StartsWith("Height"))?.Value ?? DefaultItemHeight);

            // For example, the default 48 gives a MaxHeight of 384.
            this.groupItem.MaxHeight = itemHeight * 8;
        }
    }
}

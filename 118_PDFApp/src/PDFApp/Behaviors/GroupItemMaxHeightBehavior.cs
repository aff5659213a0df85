/*
 * Caps a Telerik menu group item so it is at most eight items tall. Once the item is initialized,
 * the behavior reads the value of the first container-style setter whose property name starts with
 * "Height". If there is no style or no such setter, it uses 48. MaxHeight is then set to eight
 * times that value.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using Telerik.Windows.Controls;

namespace PDFApp.Behaviors
{
    public class GroupItemMaxHeightBehavior : Behavior<RadMenuGroupItem>
    {
        private const double DefaultItemHeight = 48;
        private RadMenuGroupItem groupItem;

        protected override void OnAttached()
        {
            base.OnAttached();
            this.groupItem = this.AssociatedObject;

            this.groupItem.Initialized += this.RadMenuGroupItem_Initialized;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }

        public void RadMenuGroupItem_Initialized(object sender, EventArgs args)
        {
            // Unsubscribes straight away, so the cap is computed only once, on the first
            // initialization.
            this.groupItem.Initialized -= this.RadMenuGroupItem_Initialized;

            double itemHeight = (double)(this.groupItem.ItemContainerStyle?.Setters
                .Where(s => s is Setter)
                .Select(s => (s as Setter))
                .FirstOrDefault(setr => setr.Property.Name.StartsWith("Height"))?.Value
                ?? DefaultItemHeight);

            // With the default item height of 48, MaxHeight becomes 8 × 48 = 384.
            this.groupItem.MaxHeight = itemHeight * 8;
        }
    }
}

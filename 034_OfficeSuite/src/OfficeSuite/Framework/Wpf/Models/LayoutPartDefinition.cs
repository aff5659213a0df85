/*
 * Holds one layout part's length as a dependency property, falling back to MinLength when unset,
 * plus shrink and expand priorities.
 */
using System.Windows;

namespace OfficeSuite.Framework.Wpf.Models
{
    public class LayoutPartDefinition : DependencyObject
    {
        public static readonly DependencyProperty LengthProperty =
            DependencyProperty.Register(nameof(Length), typeof(double), typeof(LayoutPartDefinition), new PropertyMetadata(0.0));

        public double Length
        {
            get
            {
                var length = (double) this.GetValue(LengthProperty);
                // Zero or negative lengths, including the registered default 0.0, report MinLength
                // instead; e.g. a stored -5 with MinLength 20 reads as 20.
                return length <= 0 ? this.MinLength : length;
            }
            set => this.SetValue(LengthProperty, value);
        }

        public int ShrinkPriority { get; set; }

        public int ExpandPriority { get; set; }

        public double MinLength { get; set; }
    }
}

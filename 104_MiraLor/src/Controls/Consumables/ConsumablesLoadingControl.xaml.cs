/*
 * A WPF user control that loads its XAML in the constructor and exposes one bindable Uri property,
 * AnimationUri.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls.Consumables
{
    public partial class ConsumablesLoadingControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so AnimationUri reads null until a value is set or bound.
        /// </summary>
        public static readonly DependencyProperty AnimationUriProperty =
            DependencyProperty.Register(nameof(AnimationUri), typeof(Uri), typeof(ConsumablesLoadingControl));

        public ConsumablesLoadingControl()
        {
            InitializeComponent();
        }

        public Uri AnimationUri
        {
            get => (Uri)GetValue(AnimationUriProperty);
            set => SetValue(AnimationUriProperty, value);
        }
    }
}

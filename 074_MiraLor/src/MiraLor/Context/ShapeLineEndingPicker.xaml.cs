/*
 * An ItemsControl whose code-behind loads its XAML and defines Header and Id string properties,
 * both backed by attached-property registrations.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Context
{
    public partial class ShapeLineEndingPicker : ItemsControl
    {
        /// <summary>
        /// Registered as an attached property, yet the wrapper below reads and writes it only on
        /// the picker itself.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.RegisterAttached("Header", typeof(string), typeof(ShapeLineEndingPicker));

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public static readonly DependencyProperty IdProperty =
            DependencyProperty.RegisterAttached("Id", typeof(string), typeof(ShapeLineEndingPicker));

        public string Id
        {
            get { return (string)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }

        public ShapeLineEndingPicker()
        {
            InitializeComponent();
        }
    }
}

/*
 * A user control that exposes Header and SubHeader strings as dependency properties, so a hosting
 * page can bind or set the text its XAML displays.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages.Internal
{
    public partial class WizardHeaderTextView : UserControl
    {
        /// <summary>
        /// Both properties are registered without metadata, so they default to null and have no
        /// change callbacks. Setting them only updates bindings inside the control.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(string), typeof(WizardHeaderTextView));

        public static readonly DependencyProperty SubHeaderProperty =
            DependencyProperty.Register(nameof(SubHeader), typeof(string), typeof(WizardHeaderTextView));

        public WizardHeaderTextView()
        {
            InitializeComponent();
        }

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public string SubHeader
        {
            get => (string)GetValue(SubHeaderProperty);
            set => SetValue(SubHeaderProperty, value);
        }
    }
}

/*
 * WPF user control exposing two dependency properties for its XAML and its host to bind:
 * GoPremiumCommand, which defaults to null, and HasTrial, which defaults to false. The CLR
 * wrappers only call GetValue and SetValue. WPF bindings and styles set the values through the
 * dependency property system without calling these wrappers, so any extra logic placed in them
 * would be skipped.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard
{
    public partial class GoPremiumWithoutCardControl : UserControl
    {
        public static readonly DependencyProperty GoPremiumCommandProperty = DependencyProperty.Register(
            "GoPremiumCommand",
            typeof(ICommand),
            typeof(GoPremiumWithoutCardControl),
            new PropertyMetadata(default));

        public static readonly DependencyProperty HasTrialProperty = DependencyProperty.Register(
            "HasTrial",
            typeof(bool),
            typeof(GoPremiumWithoutCardControl),
            new PropertyMetadata(false));

        public GoPremiumWithoutCardControl()
        {
            InitializeComponent();
        }

        public ICommand GoPremiumCommand
        {
            get => (ICommand)GetValue(GoPremiumCommandProperty);
            set => SetValue(GoPremiumCommandProperty, value);
        }

        public bool HasTrial
        {
            get => (bool)GetValue(HasTrialProperty);
            set => SetValue(HasTrialProperty, value);
        }
    }
}

/*
 * User control exposing one read-only command, built once in the constructor by wrapping a no-op
 * delegate in a premium-feature command labeled with a feature name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OfficeSuite.DependencyInjection;
using Prism.Commands;

namespace OfficeSuite.Mail.Wpf.Views
{
    public partial class UpgrateToPremiumBarView : UserControl
    {
        public UpgrateToPremiumBarView()
        {
            InitializeComponent();
            
            // The inner DelegateCommand runs an empty action.
            GoPremiumCommand = new MiraLor.Commands.PremiumFeatureCommand(new DelegateCommand(() => { }), "Add Custom Signature");
        }

        public ICommand GoPremiumCommand { get; }


    }
}

/*
 * A button that opens the locked-feature dialog for its FeatureId, with the command bar recorded
 * as the trigger. Its look comes from a theme style keyed to its own type, and Text is a bindable
 * property this code does not read. The dialog service is resolved from the service locator on
 * every click, and nothing happens while the button is not inside a window.
 */
using OfficeSuite.Mail.Cef;
using OfficeSuite.Organizer.Wpf.MainMenu;
using MiraLor.LockedFeatures;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Controls
{
    public class UpgradeToPremiumStrip : Button
    {
        public static readonly DependencyProperty FeatureIdProperty = DependencyProperty.Register(
            nameof(FeatureId), typeof(string), typeof(UpgradeToPremiumStrip), new PropertyMetadata(default(string)));


        public string FeatureId
        {
            get => (string)GetValue(FeatureIdProperty);
            set => SetValue(FeatureIdProperty, value);
        }


        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(UpgradeToPremiumStrip), new PropertyMetadata(default(string)));


        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }


        static UpgradeToPremiumStrip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UpgradeToPremiumStrip), new FrameworkPropertyMetadata(typeof(UpgradeToPremiumStrip)));
        }

        public UpgradeToPremiumStrip() : base()
        {
            // Set as a local value in the constructor, so a Command later assigned in markup
            // replaces the dialog action.
            this.Command = new DelegateCommand(() => OnCommandExecuted());
        }

        private void OnCommandExecuted()
        {
            if (Window.GetWindow(this) is not null)
            {
                ILockedFeatureDialogService lockedFeatureDialogService = CommonServiceLocator.ServiceLocator.Current.GetInstance<ILockedFeatureDialogService>();
                lockedFeatureDialogService.ShowLockedFeatureDialog(FeatureId, null, TriggeredBySource.CommandBar);
            }
        }
    }
}

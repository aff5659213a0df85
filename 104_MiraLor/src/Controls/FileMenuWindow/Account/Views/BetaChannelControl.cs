/*
 * Templated control with two dependency properties, the update channel and a link command, which
 * the template binds to.
 */
using QuareFen.Configuration.Installer;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.Controls.FileMenuWindow.Account.Views
{
    public class BetaChannelControl : Control
    {
        public ICommand GoToCommand
        {
            get { return (ICommand)GetValue(GoToCommandProperty); }
            set { SetValue(GoToCommandProperty, value); }
        }

        /// <summary>
        /// WPF bindings call SetValue directly and skip these wrappers, so any logic added to a
        /// wrapper would not run on binding updates.
        /// </summary>
        public UpdateChannel IsBetaUser
        {
            get { return (UpdateChannel)GetValue(IsBetaUserProperty); }
            set { SetValue(IsBetaUserProperty, value); }
        }

        /// <summary>
        /// Defaults to Release and binds two-way, so a toggle in the template writes back to the
        /// view model.
        /// </summary>
        public static readonly DependencyProperty IsBetaUserProperty =
             DependencyProperty.Register(
                 nameof(IsBetaUser),
                 typeof(UpdateChannel),
                 typeof(BetaChannelControl),
                 new FrameworkPropertyMetadata(
                     UpdateChannel.Release,
                     FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Defaults to null, so the template's command target does nothing until a command is
        /// bound.
        /// </summary>
        public static readonly DependencyProperty GoToCommandProperty =
            DependencyProperty.Register(
                nameof(GoToCommand),
                typeof(ICommand),
                typeof(BetaChannelControl),
                new PropertyMetadata(null));
    }
}

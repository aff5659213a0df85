/*
 * Wraps a bindable inner command and acts as a command itself. Changing Command moves the
 * CanExecuteChanged subscription from the old command to the new one, and each inner notification
 * is raised again from this wrapper.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace GalreRex.Mail.Wpf.Extensions
{
	/// <summary>
	/// Forward CanExecuteChanged event sent from ICommand found by Command Dependency Property to Button.CanExecuteChanged event.
	/// </summary>
	public class CommandReference : Freezable, ICommand
	{
		public CommandReference() { }

		public static readonly DependencyProperty CommandProperty =
			DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandReference), new PropertyMetadata(OnCommandChanged));

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		/// <summary>
		/// Runs on every change of Command. It unsubscribes from the old value before subscribing
		/// to the new one, so only the current command's notifications are forwarded.
		/// </summary>
		private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var commandReference = d as CommandReference;
			var oldCommand = e.OldValue as ICommand;
			var newCommand = e.NewValue as ICommand;

			if (oldCommand != null)
				oldCommand.CanExecuteChanged -= commandReference.OnInnerCanExecuteChanged;
			if (newCommand != null)
				newCommand.CanExecuteChanged += commandReference.OnInnerCanExecuteChanged;
		}

		/// <summary>
		/// Returns false while no inner command is set.
		/// </summary>
		public bool CanExecute(object parameter) => Command != null && Command.CanExecute(parameter);

		public void Execute(object parameter)
		{
			Command.Execute(parameter);
		}

		/// <summary>
		/// Freezable needs this factory. Cloning starts from an empty instance, and WPF then copies
		/// the property values onto it.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new CommandReference();
		}

		public event EventHandler CanExecuteChanged;

		private void OnInnerCanExecuteChanged(object sender, EventArgs e)
		{
			CanExecuteChanged?.Invoke(sender, e);
		}
	}
}

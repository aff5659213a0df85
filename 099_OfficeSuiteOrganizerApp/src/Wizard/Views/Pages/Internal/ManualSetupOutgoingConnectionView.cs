using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages.Internal
{
	public partial class ManualSetupOutgoingConnectionView : UserControl
	{
		public ManualSetupOutgoingConnectionView()
		{
			InitializeComponent();

			// handledEventsToo is true so Enter is still caught when another handler has already
			// marked the key handled.
			PortInput.AddHandler(Keyboard.PreviewKeyDownEvent, new KeyEventHandler(PortInput_PreviewKeyDown), true);
		}

		/// <summary>
		/// Defaults to true, so credentials stay editable unless the parent binds it to false.
		/// </summary>
		public static readonly DependencyProperty IsUserNameAndPasswordEnabledProperty =
			DependencyProperty.Register(
				nameof(IsUserNameAndPasswordEnabled),
				typeof(bool),
				typeof(ManualSetupOutgoingConnectionView),
				new PropertyMetadata(true));

		/// <summary>
		/// Use this property to disable user name and password.
		/// Allow the user to edit the form, but do not allow changes in user name and password.
		/// This will not encrypt the password in any way.
		/// </summary>
		public bool IsUserNameAndPasswordEnabled
		{
			get => (bool)GetValue(IsUserNameAndPasswordEnabledProperty);
			set => SetValue(IsUserNameAndPasswordEnabledProperty, value);
		}

		/// <summary>
		/// Enter commits the port text to the bound source immediately instead of waiting for focus
		/// to leave the box.
		/// </summary>
		private void PortInput_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Enter)
				return;

			var txtBox = sender as TextBox;
			txtBox?.GetBindingExpression(TextBox.TextProperty).UpdateSource();
		}
	}
}

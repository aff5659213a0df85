/*
 * A modal WPF message box with an image and a checkbox that reports whether the user confirmed and
 * whether the box was ticked. Callers use a static Show, which builds the window and hands it to
 * PrepareAndShow. PrepareAndShow runs ShowDialog and then reads the private dialogResult that a
 * button handler or the Escape key set just before closing. Prepare starts the result at None, so
 * closing the window in any other way, such as from the title bar, returns None.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using MiraLor;
using GalreRex.Framework.Wpf.Prism.Enums;
using System.Windows.Input;

namespace GalreRex.Organizer.Wpf.Windows
{
	/// <summary>
	/// Interaction logic for MessageBoxWithCheckWindow.xaml
	/// </summary>
	public partial class MessageBoxWithCheckWindow : DialogWindowBase
	{
		//---------------------------------------------------------------------------
		MessageBoxWithCheckResult dialogResult;
		//---------------------------------------------------------------------------
		private void Prepare(string message, string checkBoxText, string title, ImageSource imageSource)
		{
			// InitializeComponent must run first, so the named XAML elements exist before their
			// text, image and checkbox label are assigned.
			this.InitializeComponent();
			this.MessageTextBlock.Text = message;
			this.MessageImage.Source = imageSource;
			this.MessageCheckBox.Content = checkBoxText;
			this.Title = title;

			this.dialogResult = MessageBoxWithCheckResult.None;
		}
		//---------------------------------------------------------------------------
		MessageBoxWithCheckWindow(string message, string checkBoxText, string title, ImageSource imageSource)
		{
			this.Prepare(message, checkBoxText, title, imageSource);
			this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

		}

		//---------------------------------------------------------------------------
		public static MessageBoxWithCheckResult Show(string messageBoxText, string checkBoxText, string caption, ImageSource icon)
		{
			return PrepareAndShow(new MessageBoxWithCheckWindow(messageBoxText, checkBoxText, caption, icon));
		}

		//---------------------------------------------------------------------------
		public static MessageBoxWithCheckResult Show(Window owner, string messageBoxText, string checkBoxText, string caption, ImageSource icon)
		{
			return PrepareAndShow(new MessageBoxWithCheckWindow(messageBoxText, checkBoxText, caption, icon)
			{
				Owner = owner,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			});
		}

		//---------------------------------------------------------------------------
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Escape is marked handled and reported as Cancel, the same result as the Cancel
			// button; every other key goes to the base class.
			if (e.Key == Key.Escape)
			{
				e.Handled = true;
				this.dialogResult = MessageBoxWithCheckResult.Cancel;
				this.Close();
			}
			else
			{
				base.OnKeyDown(e);
			}
		}

		//---------------------------------------------------------------------------
		private static MessageBoxWithCheckResult PrepareAndShow(MessageBoxWithCheckWindow messageBox)
		{
			// ShowDialog blocks until the window closes, so dialogResult already holds the final
			// choice when the next line reads it.
			messageBox.ShowDialog();
			return messageBox.dialogResult;
		}

		//---------------------------------------------------------------------------
		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			// OK becomes OkChecked only when the box is checked. An unchecked or indeterminate
			// (null) box leaves OkNotChecked.
			this.dialogResult = MessageBoxWithCheckResult.OkNotChecked;

			if (this.MessageCheckBox.IsChecked.HasValue)
			{
				if (this.MessageCheckBox.IsChecked.Value)
				{
					this.dialogResult = MessageBoxWithCheckResult.OkChecked;
				}
			}

			this.Close();

		}

		//---------------------------------------------------------------------------
		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			// Cancel is returned whatever the checkbox state.
			this.dialogResult = MessageBoxWithCheckResult.Cancel;

			if (this.MessageCheckBox.IsChecked.HasValue)
			{
				if (this.MessageCheckBox.IsChecked.Value)
				{
					this.dialogResult = MessageBoxWithCheckResult.Cancel;
				}
			}
			this.Close();
		}

		//---------------------------------------------------------------------------
	}
}

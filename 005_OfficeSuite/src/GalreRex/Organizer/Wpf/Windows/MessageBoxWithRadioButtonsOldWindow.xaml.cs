/*
 * A modal WPF message box with two radio buttons and configurable left and right buttons,
 * returning which option was confirmed or that the user cancelled. The static Show overloads
 * construct the window and set the button captions, visibility flags and default-button flag
 * through dependency properties. PrepareAndShow then runs ShowDialog and reads the private
 * dialogResult. Prepare starts that result at None; OKButton_Click sets it from the radio buttons,
 * and CancelButton_Click or Escape sets it to Cancel, each just before Close.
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
	/// Interaction logic for MessageBoxWithRadioButtonsOldWindow.xaml
	/// </summary>
	public partial class MessageBoxWithRadioButtonsOldWindow : DialogWindowBase
	{
		//---------------------------------------------------------------------------
		public static readonly DependencyProperty LeftButtonTextProperty =
		DependencyProperty.Register("LeftButtonText", typeof(string), typeof(MessageBoxWithRadioButtonsOldWindow), new PropertyMetadata("OK"));

		public static readonly DependencyProperty RightButtonTextProperty =
			DependencyProperty.Register("RightButtonText", typeof(string), typeof(MessageBoxWithRadioButtonsOldWindow), new PropertyMetadata("Cancel"));

		public static readonly DependencyProperty RightButtonVisibleProperty =
		  DependencyProperty.Register("RightButtonVisible", typeof(bool), typeof(MessageBoxWithRadioButtonsOldWindow), new PropertyMetadata(false));

		public static readonly DependencyProperty CheckBoxVisibleProperty =
				 DependencyProperty.Register("CheckBoxVisible", typeof(bool), typeof(MessageBoxWithRadioButtonsOldWindow), new PropertyMetadata(true));

		/// <summary>
		/// Registered under the name IsRightButtonDefault, the same name as its wrapper property,
		/// so XAML bindings must use that name.
		/// </summary>
		public static readonly DependencyProperty IsOkDefaultProperty =
			DependencyProperty.Register("IsRightButtonDefault", typeof(bool), typeof(MessageBoxWithRadioButtonsOldWindow), new PropertyMetadata(false));

		//---------------------------------------------------------------------------
		MessageBoxWithRadioResult dialogResult;
		//---------------------------------------------------------------------------
		private void Prepare(string message, string firstRadioButtonText, string secondRadioButtonText, string title, ImageSource imageSource)
		{
			// InitializeComponent must run before MessageBoxControl is touched, because it creates
			// the named XAML elements.
			this.InitializeComponent();

			this.MessageBoxControl.Text = message;

			this.MessageBoxControl.IconKey = this.MessageBoxControl.IconKey = "information";
			this.Title = title;

			this.dialogResult = MessageBoxWithRadioResult.None;

		}
		//---------------------------------------------------------------------------
		public MessageBoxWithRadioButtonsOldWindow(string message, string firstRadioButtonText, string secondRadioButtonText, string title, ImageSource imageSource)
		{
			this.Prepare(message, firstRadioButtonText, secondRadioButtonText, title, imageSource);
			this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

		}
		//---------------------------------------------------------------------------
		public MessageBoxWithRadioResult DialogWithRadioResult
		{
			// Holds the same value PrepareAndShow returns, for callers that show the window
			// themselves.
			get { return this.dialogResult; }
		}

		//---------------------------------------------------------------------------
		public static MessageBoxWithRadioResult Show(string messageBoxText, string firstRadioButtonText, string secondRadioButtonText, string caption, ImageSource icon, string leftButtonText, string rightButtonText, bool rightButtonVisible, bool checkBoxVisible, bool isRightButtonDefault)
		{
			// Object-initializer assignments run after the constructor, so the XAML is already
			// loaded when these properties are set.
			var msgbox = new MessageBoxWithRadioButtonsOldWindow(messageBoxText, firstRadioButtonText, secondRadioButtonText, caption, icon)
			{
				LeftButtonText = leftButtonText,
				RightButtonText = rightButtonText,
				RightButtonVisible = rightButtonVisible,
				CheckBoxVisible = checkBoxVisible,
				IsRightButtonDefault = isRightButtonDefault
			};

			return PrepareAndShow(msgbox);
		}

		//---------------------------------------------------------------------------
		public static MessageBoxWithRadioResult Show(Window owner, string messageBoxText, string firstRadioButtonText, string secondRadioButtonText, string caption, ImageSource icon, string leftButtonText, string rightButtonText, bool rightButtonVisible, bool checkBoxVisible, bool isRightButtonDefault)
		{
			// Besides the owner, this overload also turns SaveWindowPosition off; the parentless
			// overload leaves it at the base class's value.
			var msgbox = new MessageBoxWithRadioButtonsOldWindow(messageBoxText, firstRadioButtonText, secondRadioButtonText, caption, icon)
			{
				Owner = owner,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				LeftButtonText = leftButtonText,
				RightButtonText = rightButtonText,
				RightButtonVisible = rightButtonVisible,
				CheckBoxVisible = checkBoxVisible,
				IsRightButtonDefault = isRightButtonDefault,
				SaveWindowPosition = false
			};

			return PrepareAndShow(msgbox);
		}

		//---------------------------------------------------------------------------
		public string LeftButtonText
		{
			// WPF bindings and styles call GetValue and SetValue directly and skip these wrappers,
			// so any extra logic added here would not run for them.
			get { return (string)this.GetValue(LeftButtonTextProperty); }
			set { this.SetValue(LeftButtonTextProperty, value); }
		}

		//---------------------------------------------------------------------------
		public string RightButtonText
		{
			get { return (string)this.GetValue(RightButtonTextProperty); }
			set { this.SetValue(RightButtonTextProperty, value); }
		}

		//---------------------------------------------------------------------------
		public bool RightButtonVisible
		{
			get { return (bool)this.GetValue(RightButtonVisibleProperty); }
			set { this.SetValue(RightButtonVisibleProperty, value); }
		}

		//---------------------------------------------------------------------------
		public bool CheckBoxVisible
		{
			get { return (bool)this.GetValue(CheckBoxVisibleProperty); }
			set { this.SetValue(CheckBoxVisibleProperty, value); }
		}

		//---------------------------------------------------------------------------
		public bool IsRightButtonDefault
		{
			get { return (bool)this.GetValue(IsOkDefaultProperty); }
			set { this.SetValue(IsOkDefaultProperty, value); }
		}

		//---------------------------------------------------------------------------
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Escape is marked handled and reported as Cancel, the same as the Cancel button;
			// other keys go to the base class.
			if (e.Key == Key.Escape)
			{
				e.Handled = true;
				this.dialogResult = MessageBoxWithRadioResult.Cancel;
				this.Close();
			}
			else
			{
				base.OnKeyDown(e);
			}
		}

		//---------------------------------------------------------------------------
		private static MessageBoxWithRadioResult PrepareAndShow(MessageBoxWithRadioButtonsOldWindow messageBox)
		{
			// ShowDialog blocks until Close is called, so dialogResult holds the final choice when
			// the next line reads it.
			messageBox.ShowDialog();
			return messageBox.dialogResult;
		}

		//---------------------------------------------------------------------------
		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			// Starts at None, so confirming with neither radio button checked returns None. The
			// comparison with true treats a null (indeterminate) IsChecked as unchecked, and the
			// first button wins if both report checked.
			this.dialogResult = MessageBoxWithRadioResult.None;

			if (this.FirstRadioButton.IsChecked == true)
			{
				this.dialogResult = MessageBoxWithRadioResult.OkFirst;
			}
			else if (this.SecondRadioButton.IsChecked == true)
			{
				this.dialogResult = MessageBoxWithRadioResult.OkSecond;
			}

			this.Close();

		}

		//---------------------------------------------------------------------------
		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			// Cancel ignores whichever radio button is selected.
			this.dialogResult = MessageBoxWithRadioResult.Cancel;
			this.Close();
		}

		//---------------------------------------------------------------------------
	}
}

/*
 * Asks whether a change to a recurring appointment applies to one occurrence or the whole series,
 * using two radio buttons and two buttons. The static Show overloads build the dialog, block on
 * ShowDialog and return the stored result. As an IScheduleViewDialogHost, the schedule view
 * instead sets a RecurrenceChoiceDialogViewModel as DataContext and calls Show(bool). OnClosed
 * then maps the result to a recurrence mode, confirms or cancels the view model and raises Closed.
 * All of these paths go through dialogResult: Prepare sets it, the buttons and Escape overwrite
 * it, and the close code reads it.
 */
using GalreRex.Mail.Localization;
using GalreRex.Framework.Wpf.Prism.Enums;
using System;
using System.Collections.Generic;
using System.Windows.Markup;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using System.Windows;
using GalreRex.Mail;
using System.Windows.Media;
using System.Windows.Input;
using Microsoft.Practices.ServiceLocation;
using GalreRex.Mail.Wpf;

namespace GalreRex.Organizer.Wpf.Windows
{
	public partial class AppointmentRecurrencyTypeDialog : DialogWindowBase, IScheduleViewDialogHost, IComponentConnector
	{
		/// <summary>
		/// Read after the window closes. A close that no button or Escape handles leaves the OK set
		/// in Prepare, which OnClosed treats like Cancel.
		/// </summary>
		private MessageBoxWithRadioResult dialogResult;

		/// <summary>
		/// Must run first because it calls InitializeComponent. The first radio button starts
		/// checked, so pressing OK without changing anything yields FirstMode. The icon is always
		/// the "question" image loaded here.
		/// </summary>
		private void Prepare(string message, string firstRadioButtonText, string secondRadioButtonText, string title, ImageSource imageSource)
		{
			this.InitializeComponent();
			this.FirstRadioButton.Content = firstRadioButtonText;
			this.FirstRadioButton.IsChecked = true;
			this.SecondRadioButton.Content = secondRadioButtonText;
			this.RightButtonVisible = true;
			this.MessageBoxControl.Text = message;
			MessageBoxControl messageBoxControl = this.MessageBoxControl;
			MessageBoxControl messageBoxControl2 = this.MessageBoxControl;
			ImageSource imageSource2 = DpiAwareImageTools.LoadImage("question", "png");
			ImageSource imageSource3 = imageSource2;
			messageBoxControl2.Icon = imageSource2;
			messageBoxControl.Icon = imageSource3;
			base.Title = title;
			this.dialogResult = MessageBoxWithRadioResult.OK;
		}

		public AppointmentRecurrencyTypeDialog(string message, string firstRadioButtonText, string secondRadioButtonText, string title, ImageSource imageSource)
		{
			this.Prepare(message, firstRadioButtonText, secondRadioButtonText, title, imageSource);
			// Centers on the owner when one is set.
			base.WindowStartupLocation = WindowStartupLocation.CenterOwner;
		}

		public MessageBoxWithRadioResult DialogWithRadioResult
		{
			get
			{
				return this.dialogResult;
			}
		}

		public static MessageBoxWithRadioResult Show(string messageBoxText, string firstRadioButtonText, string secondRadioButtonText, string caption, ImageSource icon, string leftButtonText, string rightButtonText, bool rightButtonVisible, bool checkBoxVisible, bool isRightButtonDefault)
		{
			// The object initializer runs after the constructor, so these values override the
			// RightButtonVisible = true set in Prepare.
			AppointmentRecurrencyTypeDialog messageBox = new AppointmentRecurrencyTypeDialog(messageBoxText, firstRadioButtonText, secondRadioButtonText, caption, icon)
			{
				LeftButtonText = leftButtonText,
				RightButtonText = rightButtonText,
				RightButtonVisible = rightButtonVisible,
				IsRightButtonDefault = isRightButtonDefault
			};
			return AppointmentRecurrencyTypeDialog.PrepareAndShow(messageBox);
		}

		public static MessageBoxWithRadioResult Show(Window owner, string messageBoxText, string firstRadioButtonText, string secondRadioButtonText, string caption, ImageSource icon, string leftButtonText, string rightButtonText, bool rightButtonVisible, bool checkBoxVisible, bool isRightButtonDefault)
		{
			// Same as the other overload, but the dialog is owned by and centered on owner, and
			// its window position is not saved.
			AppointmentRecurrencyTypeDialog messageBox = new AppointmentRecurrencyTypeDialog(messageBoxText, firstRadioButtonText, secondRadioButtonText, caption, icon)
			{
				Owner = owner,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				LeftButtonText = leftButtonText,
				RightButtonText = rightButtonText,
				RightButtonVisible = rightButtonVisible,
				IsRightButtonDefault = isRightButtonDefault,
				SaveWindowPosition = false
			};
			return AppointmentRecurrencyTypeDialog.PrepareAndShow(messageBox);
		}

		public string LeftButtonText
		{
			get
			{
				return (string)base.GetValue(AppointmentRecurrencyTypeDialog.LeftButtonTextProperty);
			}
			set
			{
				base.SetValue(AppointmentRecurrencyTypeDialog.LeftButtonTextProperty, value);
			}
		}

		public string RightButtonText
		{
			get
			{
				return (string)base.GetValue(AppointmentRecurrencyTypeDialog.RightButtonTextProperty);
			}
			set
			{
				base.SetValue(AppointmentRecurrencyTypeDialog.RightButtonTextProperty, value);
			}
		}

		public bool RightButtonVisible
		{
			get
			{
				return (bool)base.GetValue(AppointmentRecurrencyTypeDialog.RightButtonVisibleProperty);
			}
			set
			{
				base.SetValue(AppointmentRecurrencyTypeDialog.RightButtonVisibleProperty, value);
			}
		}

		/// <summary>
		/// Backed by IsOkDefaultProperty, which is registered under the name
		/// "IsRightButtonDefault".
		/// </summary>
		public bool IsRightButtonDefault
		{
			get
			{
				return (bool)base.GetValue(AppointmentRecurrencyTypeDialog.IsOkDefaultProperty);
			}
			set
			{
				base.SetValue(AppointmentRecurrencyTypeDialog.IsOkDefaultProperty, value);
			}
		}

		/// <summary>
		/// Escape closes with Cancel and marks the key handled; every other key takes the normal
		/// path.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.Key != Key.Escape)
			{
				base.OnKeyDown(e);
				return;
			}
			e.Handled = true;
			this.dialogResult = MessageBoxWithRadioResult.Cancel;
			base.Close();
		}

		private static MessageBoxWithRadioResult PrepareAndShow(AppointmentRecurrencyTypeDialog messageBox)
		{
			// ShowDialog blocks until the window closes, so the result read next is final.
			messageBox.ShowDialog();
			return messageBox.dialogResult;
		}

		/// <summary>
		/// Starts at OK and upgrades to FirstMode or SecondMode depending on which radio button is
		/// checked. Each test holds only for IsChecked == true, so if both are false or null the
		/// result stays OK.
		/// </summary>
		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			this.dialogResult = MessageBoxWithRadioResult.OK;
			bool? isChecked = this.FirstRadioButton.IsChecked;
			if ((isChecked.GetValueOrDefault() == true) && isChecked != null)
			{
				this.dialogResult = MessageBoxWithRadioResult.FirstMode;
			}
			else
			{
				bool? isChecked2 = this.SecondRadioButton.IsChecked;
				if ((isChecked2.GetValueOrDefault() == true) && isChecked2 != null)
				{
					this.dialogResult = MessageBoxWithRadioResult.SecondMode;
				}
			}
			base.Close();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.dialogResult = MessageBoxWithRadioResult.Cancel;
			base.Close();
		}

		public ScheduleViewBase ScheduleView { get; set; }

		/// <summary>
		/// When a schedule view is set, the owner is found by walking up from it to its Window.
		/// </summary>
		public void Show(bool isModal)
		{
            if (this.ScheduleView != null)
            {
                base.Owner = this.ScheduleView.ParentOfType<Window>();
            }
			// In host use, the message is replaced by a localized text chosen by the dialog mode,
			// overriding the constructor's message. ILocalization must be registered with the
			// ServiceLocator.
			RecurrenceChoiceDialogViewModel recurrenceChoiceDialogViewModel = base.DataContext as RecurrenceChoiceDialogViewModel;
			if (recurrenceChoiceDialogViewModel != null)
			{
				string messageKey = null;
				RecurrenceChoiceDialogMode recurrenceChoiceDialogMode = recurrenceChoiceDialogViewModel.RecurrenceChoiceDialogMode;
				switch (recurrenceChoiceDialogMode)
				{
					case RecurrenceChoiceDialogMode.Editing:
						messageKey = "OSM_Calendar_AppointmentRecurringTypeEditMessage";
						break;
					case RecurrenceChoiceDialogMode.Deleting:
						messageKey = "OSM_Calendar_AppointmentRecurringTypeDeleteMessage";
						break;
					case RecurrenceChoiceDialogMode.Resizing:
						messageKey = "OSM_Calendar_AppointmentRecurringTypeResizeMessage";
						break;
					case RecurrenceChoiceDialogMode.Dragging:
						messageKey = "OSM_Calendar_AppointmentRecurringTypeMoveMessage";
						break;
				}
				var localizator = ServiceLocator.Current.GetInstance<ILocalization>();
				MessageBoxControl.Text = localizator.Localize(messageKey);
			}
			// Either way, OnClosed later reports the choice to the view model; only the modal path
			// blocks here.
			if (isModal)
			{
				base.ShowDialog();
			}
			else
			{
				base.Show();
			}
		}

		/// <summary>
		/// Runs the base close work first, then maps the result. FirstMode becomes Occurrence and
		/// SecondMode becomes Series, both followed by Confirm; OK and Cancel become None, followed
		/// by Cancel.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			AppointmentRecurrencyTypeDialog messageBox = this;
			RecurrenceChoiceDialogViewModel recurrenceChoiceDialogViewModel = messageBox.DataContext as RecurrenceChoiceDialogViewModel;
			if (recurrenceChoiceDialogViewModel != null)
			{
				MessageBoxWithRadioResult dialogWithRadioResult = messageBox.DialogWithRadioResult;
				switch (dialogWithRadioResult)
				{
					case MessageBoxWithRadioResult.OK:
						recurrenceChoiceDialogViewModel.SelectedRecurrenceMode = RecurrenceMode.None;
						recurrenceChoiceDialogViewModel.Cancel();
						break;
					case MessageBoxWithRadioResult.FirstMode:
						recurrenceChoiceDialogViewModel.SelectedRecurrenceMode = RecurrenceMode.Occurrence;
						recurrenceChoiceDialogViewModel.Confirm();
						break;
					case MessageBoxWithRadioResult.SecondMode:
						recurrenceChoiceDialogViewModel.SelectedRecurrenceMode = RecurrenceMode.Series;
						recurrenceChoiceDialogViewModel.Confirm();
						break;
					case MessageBoxWithRadioResult.Cancel:
						recurrenceChoiceDialogViewModel.SelectedRecurrenceMode = RecurrenceMode.None;
						recurrenceChoiceDialogViewModel.Cancel();
						break;
				}
				// Raised only when DataContext is the view model, after it has been confirmed or
				// cancelled. The handler is copied to a local before the null check and call.
				EventHandler<WindowClosedEventArgs> closedHandler = this.Closed;
				if (closedHandler != null)
				{
					WindowClosedEventArgs args = new WindowClosedEventArgs();
					closedHandler(this, args);
				}
			}
		}

		/// <summary>
		/// The host's closed event, declared apart from Window.Closed and raised only from
		/// OnClosed.
		/// </summary>
		public event EventHandler<WindowClosedEventArgs> Closed;

		/// <summary>
		/// The "OK" and "Cancel" defaults apply when no Show overload sets the button texts.
		/// </summary>
		public static readonly DependencyProperty LeftButtonTextProperty = DependencyProperty.Register("LeftButtonText", typeof(string), typeof(AppointmentRecurrencyTypeDialog), new PropertyMetadata("OK"));

		public static readonly DependencyProperty RightButtonTextProperty = DependencyProperty.Register("RightButtonText", typeof(string), typeof(AppointmentRecurrencyTypeDialog), new PropertyMetadata("Cancel"));

		public static readonly DependencyProperty RightButtonVisibleProperty = DependencyProperty.Register("RightButtonVisible", typeof(bool), typeof(AppointmentRecurrencyTypeDialog), new PropertyMetadata(false));

		public static readonly DependencyProperty CheckBoxVisibleProperty = DependencyProperty.Register("CheckBoxVisible", typeof(bool), typeof(AppointmentRecurrencyTypeDialog), new PropertyMetadata(true));

		public static readonly DependencyProperty IsOkDefaultProperty = DependencyProperty.Register("IsRightButtonDefault", typeof(bool), typeof(AppointmentRecurrencyTypeDialog), new PropertyMetadata(false));

		/// <summary>
		/// Forwards the host interface's DataContext, Style and Close to the Window's own members.
		/// </summary>
		object IScheduleViewDialogHost.DataContext
		{
			get
			{
				return base.DataContext;
			}
			set
			{
				base.DataContext = value;
			}
		}

		Style IScheduleViewDialogHost.Style
		{
			get
			{
				return base.Style;
			}
			set
			{
				base.Style = value;
			}
		}

		void IScheduleViewDialogHost.Close()
		{
			base.Close();
		}
	}
}

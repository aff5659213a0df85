/*
 * A message box dialog that adds a checkbox and reports its state with the button result. The
 * constructor subscribes to the presenter's content-changed event, and the handler finds the
 * template's checkbox. GetResult reads that checkbox, so it relies on the handler having run
 * first.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuareFen.Wpf.Dialogs
{
	public class CheckBoxMessageBoxDialogWindow : MessageBoxDialog
	{
		public CheckBoxMessageBoxDialogWindow() : base()
		{
			AddHandler(ObservableContentPresenter.ContentChangedEvent, new RoutedEventHandler(this.OnContentPresenterContentChanged));

			// .DataContext must be set after 'AddHandler'
			this.DataContext = new object();
		}

		protected CheckBox checkBox;
		public string CheckBoxText { get; set; }

		public override object GetResult()
		{
			// An indeterminate (null) IsChecked is reported as false.
			return new CheckboxMessageBoxDialogResult()
			{
				MessageBoxResult = (MessageBoxResult)this.Result,
				CheckboxChecked = checkBox.IsChecked.GetValueOrDefault()
			};
		}

		private void OnContentPresenterContentChanged(object sender, RoutedEventArgs e)
		{
			ContentPresenter contentPresenter = (ContentPresenter)e.OriginalSource;
			// FindName searches the template instance applied to this presenter, and the checkbox
			// must be named PART_CheckBox there.
			checkBox = (CheckBox)contentPresenter.ContentTemplate.FindName("PART_CheckBox", contentPresenter);
		}
	}
}

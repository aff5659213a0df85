/*
 * Extends the Telerik date picker with a command that selects today and an attached property that
 * holds extra calendar buttons. It also closes the drop-down after each selection change, and
 * keeps the previous value when typed text fails to parse.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Mail.Themes.Ocean.Controls
{
	/// <summary>
	/// Represents a date picker control in the UI.
	/// </summary>
	public class CustomDatePicker : Telerik.Windows.Controls.RadDatePicker
	{
		#region Service Fields

		private ICommand selectTodayCommand;
	    
		#endregion

		#region Public Properties

		public ICommand SelectTodayCommand
	    {
	        get
	        {
	            // The command is created on first access and then reused, so every binding gets
	            // the same instance.
	            if (this.selectTodayCommand == null)
	            {
	                this.selectTodayCommand = new Prism.Commands.DelegateCommand(SelectToday);
	            }
	            return this.selectTodayCommand;
	        }
	    }

        /// <summary>
        /// This attached property is registered without metadata, so its default is null and
        /// setting it triggers no code here.
        /// </summary>
        public static readonly DependencyProperty ExtraCalendarButtonsProperty =
        DependencyProperty.RegisterAttached("ExtraCalendarButtons",
                        typeof(ContentControl), 
                        typeof(CustomDatePicker));
        
        public static void SetExtraCalendarButtons(UIElement element, ContentControl value)
        {
            element.SetValue(ExtraCalendarButtonsProperty, value);
        }

        public static ContentControl GetExtraCalendarButtons(UIElement element)
        {
            return (ContentControl)element.GetValue(ExtraCalendarButtonsProperty);
        }
	    #endregion

		#region Public Methods

	    public void SelectToday()
	    {
	        // DateTime.Now carries the current time of day as well as the date.
	        this.SelectedDate = System.DateTime.Now;
	    }

	    #endregion

		#region Overrides

	    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
	    {
	        base.OnSelectionChanged(e);
	        // The base handler runs first so the selection is processed before the drop-down
	        // closes.
	        this.IsDropDownOpen = false;
	    }

	    protected override void OnParseDateTime(Telerik.Windows.Controls.ParseDateTimeEventArgs e)
	    {
	        base.OnParseDateTime(e);

	        if (!e.IsParsingSuccessful)
	        {
	            // Restoring the previous value keeps the last valid date instead of clearing it on
	            // unparsable input.
	            e.Result = e.PreviousValue;
	        }
	    }

	    #endregion
    }
}

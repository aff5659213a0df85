/*
 * Hosts a find bar that keeps its state in dependency properties so a view model can bind to it,
 * and turns button clicks into both plain .NET events and bound commands. Find Next and Find Prev
 * clicks act only while IsFindEnabled is true. In that case the matching event is raised first,
 * and then the matching command is handed to DelegateAndRoutedCommandsManager.CallExecute with a
 * null parameter. Close raises CloseClick with no such check. SearchInvoked reuses the Find Next
 * path, so it obeys the same check and order.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor
{
	/// <summary>
	/// Interaction logic for FindControl.xaml
	/// </summary>
	public partial class FindControl : UserControl
	{
		public FindControl()
		{
			InitializeComponent();
			// Stores a local value equal to the registered default of false; a local value
			// outranks style and inherited values for this property.
			HasRunningOperation = false;
		}

		#region Routed Events

		/// <summary>
		/// Raised before FindNextCommand runs, and only when IsFindEnabled is true.
		/// </summary>
		public event System.EventHandler<RoutedEventArgs> FindNextClick;
		public event System.EventHandler<RoutedEventArgs> FindPrevClick;
		/// <summary>Raised by the Close button, for the dialog that hosts the control to close.</summary>
		public event System.EventHandler<RoutedEventArgs> CloseClick;

		#endregion Routed Events

		#region Properties

		public static readonly DependencyProperty HasRunningOperationProperty =
			DependencyProperty.Register("HasRunningOperation", typeof(bool), typeof(FindControl), new PropertyMetadata(false));

		public static readonly DependencyProperty FindTextProperty =
			DependencyProperty.Register("FindText", typeof(string), typeof(FindControl), new PropertyMetadata(string.Empty));

		public static readonly DependencyProperty FlagCaseSensitiveProperty =
			DependencyProperty.Register("FlagCaseSensitive", typeof(bool), typeof(FindControl), new PropertyMetadata(false));

		public static readonly DependencyProperty FlagMatchWholeWordsProperty =
			DependencyProperty.Register("FlagMatchWholeWords", typeof(bool), typeof(FindControl), new PropertyMetadata(false));

		/// <summary>
		/// The default BindingList is created once, when the property is registered, so every
		/// instance that never sets FindTextItems sees the same list object.
		/// </summary>
		public static readonly DependencyProperty FindTextItemsProperty =
			DependencyProperty.Register("FindTextItems", typeof(IEnumerable), typeof(FindControl), new PropertyMetadata(new BindingList<string>()));

		public static readonly DependencyProperty FindNextCommandProperty =
			DependencyProperty.Register("FindNextCommand", typeof(ICommand), typeof(FindControl), new PropertyMetadata(null));

		public static readonly DependencyProperty FindPrevCommandProperty =
			DependencyProperty.Register("FindPrevCommand", typeof(ICommand), typeof(FindControl), new PropertyMetadata(null));

		/// <summary>
		/// Gates both find handlers: with the default of false, clicks do nothing until a binding
		/// or caller sets it to true.
		/// </summary>
		public static readonly DependencyProperty IsFindEnabledProperty =
			DependencyProperty.Register("IsFindEnabled", typeof(bool), typeof(FindControl), new PropertyMetadata(false));

		public static readonly DependencyProperty IsSearchOptionsCollapsedProperty =
			DependencyProperty.Register("IsSearchOptionsCollapsed", typeof(bool), typeof(FindControl), new PropertyMetadata(false));

		/// <summary>
		/// Starts Hidden here, unlike the inner find/replace control, whose own default is Visible.
		/// </summary>
		public static readonly DependencyProperty ReplaceVisibilityProperty =
			DependencyProperty.Register("ReplaceVisibility", typeof(Visibility), typeof(FindControl), new PropertyMetadata(Visibility.Hidden));


		public bool HasRunningOperation
		{
			get { return (bool)GetValue(HasRunningOperationProperty); }
			set { SetValue(HasRunningOperationProperty, value); }
		}

		public string FindText
		{
			get { return (string)GetValue(FindTextProperty); }
			set { SetValue(FindTextProperty, value); }
		}

		public bool FlagCaseSensitive
		{
			get { return (bool)GetValue(FlagCaseSensitiveProperty); }
			set { SetValue(FlagCaseSensitiveProperty, value); }
		}

		public bool FlagMatchWholeWords
		{
			get { return (bool)GetValue(FlagMatchWholeWordsProperty); }
			set { SetValue(FlagMatchWholeWordsProperty, value); }
		}

		public IEnumerable FindTextItems
		{
			get { return (IEnumerable)GetValue(FindTextItemsProperty); }
			set { SetValue(FindTextItemsProperty, value); }
		}

		public ICommand FindNextCommand
		{
			get { return (ICommand)GetValue(FindNextCommandProperty); }
			set { SetValue(FindNextCommandProperty, value); }
		}

		public ICommand FindPrevCommand
		{
			get { return (ICommand)GetValue(FindPrevCommandProperty); }
			set { SetValue(FindPrevCommandProperty, value); }
		}

		public bool IsFindEnabled
		{
			get { return (bool)GetValue(IsFindEnabledProperty); }
			set { SetValue(IsFindEnabledProperty, value); }
		}

		public bool IsSearchOptionsCollapsed
		{
			get { return (bool)GetValue(IsSearchOptionsCollapsedProperty); }
			set { SetValue(IsSearchOptionsCollapsedProperty, value); }
		}

		public Visibility ReplaceVisibility
		{
			get { return (Visibility)GetValue(ReplaceVisibilityProperty); }
			set { SetValue(ReplaceVisibilityProperty, value); }
		} 
		#endregion Properties

		#region Callbacks

		private void OnCloseClicked(object sender, RoutedEventArgs e)
		{
			// Sender and arguments pass through unchanged, so subscribers see the original button
			// as sender.
			CloseClick?.Invoke(sender, e);
		}

		private void OnFindNextClicked(object sender, RoutedEventArgs e)
		{
			if (IsFindEnabled)
			{
				FindNextClick?.Invoke(sender, e);

				// Runs after the event, so FindNextClick subscribers act before the command is
				// executed.
				DelegateAndRoutedCommandsManager.CallExecute(FindNextCommand, null);
			}
		}

		private void OnFindPrevClicked(object sender, RoutedEventArgs e)
		{
			if (IsFindEnabled)
			{
				FindPrevClick?.Invoke(sender, e);

				// Same order as Find Next: the FindPrevClick event first, then FindPrevCommand.
				DelegateAndRoutedCommandsManager.CallExecute(FindPrevCommand, null);
			}
		}

		/// <summary>
		/// Enter only moves keyboard focus to the Find Next button and does not start a search; the
		/// null check skips the focus move when the named button field is not set.
		/// </summary>
		private void xFindText_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter && xFindNextButton != null)
			{
				xFindNextButton.Focus();
			}
		}

		private void SearchInvoked(object sender, RoutedEventArgs e)
		{
			// Gives this entry point the same IsFindEnabled check and the same event-then-command
			// order as the Find Next button.
			OnFindNextClicked(sender, e);
		}

		#endregion Callbacks
	}
}

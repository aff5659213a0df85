/*
 * Test window that acts as its own find/replace adapter for a ReplaceControlViewModel, which
 * becomes its DataContext. Each find or replace call moves the find bar's current text to the
 * front of a history list, passes "Not Found!" to GaldeTix.Show and returns null instead of a
 * task.
 */
using System.Windows;

namespace MiraLor
{
	public partial class FindReplaceDialogTest : Window, IReplaceControlAdapter
	{
		private ReplaceControlViewModel _viewModel;

		public FindReplaceDialogTest()
		{
			// The view model receives this window as its adapter before the XAML is loaded;
			// DataContext is assigned only afterwards.
			_viewModel = new ReplaceControlViewModel(this);
			InitializeComponent();
			this.DataContext = _viewModel;
		}

		#region Interface implementations

		#region IFindControlAdapter implementation

		public event CanFindChanged CanFindChanged;

		public event CanReplaceChanged CanReplaceChanged;

		/// <summary>
		/// Always true, so the adapter never blocks finding.
		/// </summary>
		public bool CanFind { get { return true; } }

		public void CancelFind()
		{
			CanFindChanged?.Invoke();
			CanReplaceChanged();
		}

		#endregion IFindControlAdapter implementation

		#region IReplaceControlAdapter implementation

		public bool CanReplace { get { return true; } }

		#endregion IReplaceControlAdapter implementation

		#region IFindApplication implementation

		public System.Threading.Tasks.Task FindNext()
		{
			// Remove followed by Insert(0) keeps the text once, at the top: with ["b","a"],
			// searching "a" gives ["a","b"].
			_viewModel.FindTextItems.Remove(xFindControl.FindText);
			_viewModel.FindTextItems.Insert(0, xFindControl.FindText);

			GaldeTix.Show("Not Found!");

			return null;
		}

		public System.Threading.Tasks.Task FindPrev()
		{
			_viewModel.FindTextItems.Remove(xFindControl.FindText);
			_viewModel.FindTextItems.Insert(0, xFindControl.FindText);

			GaldeTix.Show("Not Found!");
			return null;
		}

		#endregion IFindApplication implementation

		#region IReplaceApplication implementation

		public System.Threading.Tasks.Task ReplaceAll()
		{
			// Same move-to-front step, applied to the replace history list.
			_viewModel.ReplaceTextItems.Remove(xFindControl.FindText);
			_viewModel.ReplaceTextItems.Insert(0, xFindControl.FindText);

			GaldeTix.Show("Not Found!");

			return null;
		}

		public System.Threading.Tasks.Task ReplaceNext()
		{
			_viewModel.ReplaceTextItems.Remove(xFindControl.FindText);
			_viewModel.ReplaceTextItems.Insert(0, xFindControl.FindText);

			GaldeTix.Show("Not Found!");
			return null;
		}

		#endregion IReplaceApplication implementation

		#endregion Interface implementations

		#region Callbacks

		private void FindControl_CloseClick(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
		#endregion Callbacks

	}
}

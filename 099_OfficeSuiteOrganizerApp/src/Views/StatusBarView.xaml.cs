using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
using OfficeSuite.Organizer.App.Windows.Services;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;

namespace OfficeSuite.Organizer.App.Views
{
	public partial class StatusBarView : Wpf.Controls.UserControlBase
	{
		/// <summary>
		/// Loads the XAML; the status bar's request to open the activities window opens it, for
		/// whichever section's status bar is the view's data.
		/// </summary>
		public StatusBarView()
		{
			InitializeComponent();

			DataContextChanged += StatusBarView_DataContextChanged;
		}

		private void StatusBarView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.OldValue is StatusBarViewModelBase oldViewModel)
			{
				oldViewModel.ShowActivitiesWindowInteraction.Raised -= ShowActivitiesWindowInteraction_Raised;
			}

			if (e.NewValue is StatusBarViewModelBase newViewModel)
			{
				newViewModel.ShowActivitiesWindowInteraction.Raised += ShowActivitiesWindowInteraction_Raised;
			}
		}

		private void ShowActivitiesWindowInteraction_Raised(object sender, QuareFen.Wpf.InteractionRequest.InteractionRequestedEventArgs<object> e)
		{
			ServiceLocator.Current.GetInstance<IActivitiesWindowService>().ShowWindow();
			e.Callback(null);
		}
	}
}

/*
 * Shows the upgrade dialog modally, either on its own or owned by a given window, and shows a
 * generic error dialog instead of letting any exception escape.
 */
using System.Windows;
using MiraLor.Controls.Dialogs.GoPremium;
using MiraLor.Controls.Dialogs.MultiplePlans;

namespace OfficeSuite.Organizer.Wpf.Windows.Services
{
	public class GoPremiumWindowService : IGoPremiumWindowService
	{
		public void ShowWindow(string clickedBy)
		{
			try
			{
				var dialog = new OfficeSuiteGoPremiumDialog(clickedBy);
				dialog.ShowDialog();
			}
			catch
			{
				new GenericErrorDialog().ShowDialog();
			}
		}
	
		public void ShowWindow(Window owner, string clickedBy)
		{
			try
			{
				Window dialog = new OfficeSuiteGoPremiumDialog(clickedBy);
				// Owner is set before ShowDialog so the modal dialog is tied to that window.
				dialog.Owner = owner;
				dialog.ShowDialog();
			}
			catch
			{
				new GenericErrorDialog().ShowDialog();
			}
		}
	}
}

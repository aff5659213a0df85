/*
 * Contract for showing the upgrade dialog, with or without an owner window.
 */
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Windows.Services
{
	public interface IGoPremiumWindowService
	{
		void ShowWindow(Window owner, string clickedBy);
	
		void ShowWindow(string clickedBy);
	}
}

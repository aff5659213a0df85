using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Calendar.Wpf.Windows;

/// <summary>
/// Used for entering new folder names.
/// </summary>
public partial class FolderNameChooserDialog : DialogWindow2
{
	/// <summary>
	/// Initializes a new instance of the <see cref="FolderNameChooserDialog"/> class.
	/// </summary>
	public FolderNameChooserDialog()
	{
		InitializeComponent();
		// The dialog closes when its view model asks to (after OK or Cancel set its DialogResult).
		OfficeSuite.Contacts.Wpf.Views.InteractionTriggers.Follow<OfficeSuite.Calendar.Wpf.ViewModels.FolderNameChooserViewModel>(this,
			(viewModel => viewModel.CloseInteraction, new OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration.CloseWindowAction()));
	}
}

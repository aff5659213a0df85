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
		// Only builds the XAML-defined content; no other setup happens here.
		InitializeComponent();
	}
}

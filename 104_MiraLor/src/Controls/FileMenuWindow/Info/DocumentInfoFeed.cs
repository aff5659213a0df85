using System.ComponentModel;
using MiraLor.ViewModels;

namespace MiraLor.Controls.FileMenuWindow.Info;

/// <summary>
/// The main window's DataContext must be an OfficeWindowViewModel or the cast throws; with no
/// document, LoadDocumentProperties does nothing and Authors is null.
/// </summary>
public class DocumentInfoFeed : IAuthorsFeed, IDocumentPropertiesFeed
{
	void IDocumentPropertiesFeed.LoadDocumentProperties(BindingList<FileMenuInfoPropertyViewModel> properties)
	{
		((OfficeWindowViewModel)EldaNix.CurrentMSApp.MainWindow.DataContext).Document?.LoadDocumentProperties(properties);
	}

	AuthorsViewModel IAuthorsFeed.Authors
	{
		get
		{
			return ((OfficeWindowViewModel)EldaNix.CurrentMSApp.MainWindow.DataContext).Document?.Authors;
		}
	}
}

using System.ComponentModel;
using MiraLor.ViewModels;

namespace MiraLor.Controls.FileMenuWindow.Info;

/// <summary>
/// The main window's DataContext must be an OfficeWindowViewModel or the cast throws; with no
/// document, Load does nothing and Get returns null.
/// </summary>
public class DocumentInfoFeed : IAuthorsFeed, IDocumentPropertiesFeed
{
	void IDocumentPropertiesFeed.Load(BindingList<FileMenuInfoPropertyViewModel> properties)
	{
		((OfficeWindowViewModel)EldaNix.CurrentMSApp.MainWindow.DataContext).Document?.LoadDocumentProperties(properties);
	}

	AuthorsViewModel IAuthorsFeed.Get()
	{
		return ((OfficeWindowViewModel)EldaNix.CurrentMSApp.MainWindow.DataContext).Document?.Authors;
	}
}

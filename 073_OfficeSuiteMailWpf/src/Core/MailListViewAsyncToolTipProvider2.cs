/*
 * Supplies tooltips for rows of the virtualized mail list. A mail item gets the format string
 * filled with its folder name, fetched through FolderNameProvider. Any other row data is returned
 * as is.
 */
using System.Threading.Tasks;
using System.Windows;

using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;

namespace OfficeSuite.Mail.Wpf.Core;

internal class MailListViewAsyncToolTipProvider2 : DependencyObject, IAsyncToolTipProvider
{
    /// <summary>
    /// Being a dependency property lets the provider be bound in XAML; its default is null.
    /// </summary>
    public static readonly DependencyProperty FolderNameProviderProperty = DependencyProperty.Register
        ( nameof( FolderNameProvider ), typeof(IFolderNameProvider), typeof(MailListViewAsyncToolTipProvider2),
            new PropertyMetadata() );

    public IFolderNameProvider FolderNameProvider
    {
        get =>(IFolderNameProvider) GetValue( FolderNameProviderProperty );
        set => SetValue( FolderNameProviderProperty, value );
    }

    public async Task<object> GetToolTipAsync( FrameworkElement frameworkElement )
    {
        object result = null;
        // With no provider set, or a DataContext that is not a VirtualItem, the result stays null.
        if( frameworkElement?.DataContext is VirtualItem virtualItem && FolderNameProvider != null )
        {
            if( virtualItem.Data is MailListItemViewModel mailListItem )
            {
                string folderDisplayName = await FolderNameProvider.GetMailListItemFolderNameAsync( mailListItem );

                result = string.Format( OfficeStrings.OSM_MailMessageTooltipFormat, folderDisplayName );
            }
            else
            {
                // Data that is not a mail item is handed back unchanged to serve as the tooltip
                // content.
                result = virtualItem.Data;
            }
        }

        return result;
    }
}

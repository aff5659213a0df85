/*
 * Supplies list row tooltips. A non-group message gets the format string filled with its folder
 * name, fetched asynchronously. A group gets its view model. Anything else gets null.
 */
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Localization.Resources;

using System.Threading.Tasks;
using System.Windows;

namespace OfficeSuite.Mail.Wpf.Core;

/// <summary>
/// Acts only on rows whose DataContext is a MailMessageSummaryViewModel; every other element yields
/// no tooltip.
/// </summary>
internal class MailListViewAsyncToolTipProvider : IAsyncToolTipProvider
{
    public async Task<object> GetToolTipAsync( FrameworkElement frameworkElement )
    {
        object result = null;
        if( frameworkElement?.DataContext is MailMessageSummaryViewModel message )
        {
            if( message.IsGroup == false )
            {
                string folderDisplayName = await message.GetFolderNameAsync();
                result = string.Format( OfficeStrings.OSM_MailMessageTooltipFormat, folderDisplayName );
            }
            else
            {
                result = message;
            }
        }

        return result;
    }
}

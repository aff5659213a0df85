/*
 * A MessageBoxDialog subtype that adds no members of its own.
 */
using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Organizer.Wpf.Controls.Dialogs
{
    public class CopyDialogWindow : MessageBoxDialog
    {
    }
}

using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs.AIAnnouncement;

/// <summary>
/// The announcement's text and its "Try now" button, bound to the dialog's view model.
/// </summary>
public partial class AIAnnouncementDialogContent : UserControl
{
    public AIAnnouncementDialogContent()
    {
        InitializeComponent();
    }
}

/*
 * Popup for editing threaded comments; IsEditing reports the active floating comment's editing
 * flag, or false when any step is null.
 */
using System.Windows.Controls.Primitives;

namespace Spreadsheet.Views
{
    public partial class ThreadedCommentEditor : Popup
    {
        public ThreadedCommentEditor()
        {
            InitializeComponent();
        }

        public bool IsEditing => ViewModels.ViewModelsFactory.DocumentViewModel?.ThreadedCommentsViewModel?.ActiveFloatingModel?.IsEditingComment ?? false;
    }
}

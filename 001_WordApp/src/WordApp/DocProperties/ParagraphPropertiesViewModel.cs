using System.Windows.Input;
using MiraLor;

namespace WordApp.DocProperties
{
    /// <summary>
    /// The paragraph properties of a presentation's selection that its editor sets: the text direction
    /// (ApplyRightToLeftCommand, whose parameter is true for right to left), while the document may change.
    /// </summary>
    public class ParagraphPropertiesViewModel
    {
        public ParagraphPropertiesViewModel(WordBasePresenterViewModel presenter)
        {
            ApplyRightToLeftCommand = new DelegateCommand(
                rightToLeft => presenter.Change(editor => editor.setParagraphRightToLeft((bool)rightToLeft)),
                rightToLeft => rightToLeft is bool && presenter.Editor != null && presenter.DocumentViewModel.CanExecuteCommandWithFlags(CommandTypeFlags.ChangeCommand));
        }

        public ICommand ApplyRightToLeftCommand { get; }
    }
}

/*
 * Abstracts the editor that the AI bubble reads, replaces, undoes, recolours and finalises.
 */
namespace OfficeSuite.Wpf.Controls.AiBubble
{
    public interface IAiTextEditor
    {
        string GetText();

        void ReplaceText(string newText, bool separateCommand);

        bool CanExecute();
        void Undo();
        void OverrideSelectionColor(string themeColorId);
        void FinishEdits();
    }
}

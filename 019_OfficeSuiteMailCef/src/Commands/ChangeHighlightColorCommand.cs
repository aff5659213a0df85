/*
 * Highlight-colour form of the colour command: GetColor reports the highlight colour from the
 * latest editor state, and SetColor applies the colour to the editor first and then raises
 * OnColorChanged.
 */
using System.Windows.Media;

namespace OfficeSuite.Mail.Cef.Commands
{
    public class ChangeHighlightColorCommand : ChangeColorCommandBase
    {
        public ChangeHighlightColorCommand(HtmlEditor editor)
            : base(editor)
        {
        }

        protected override System.Windows.Media.Color GetColor()
        {
            return CommandsState.HighlightColor;
        }

        protected override void SetColor(System.Windows.Media.Color color)
        {
            AssociatedHtmlEditor.ChangeHighlightColor(color);
            OnColorChanged(color);
        }
    }
}

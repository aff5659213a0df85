/*
 * Text-colour form of the colour command: GetColor reads the foreground colour from the latest
 * editor state, and SetColor applies a colour to the editor and then raises OnColorChanged with
 * it.
 */
using System.Windows.Media;

namespace OfficeSuite.Mail.Cef.Commands
{
    public class ChangeForeColorCommand : ChangeColorCommandBase
    {
        public ChangeForeColorCommand(HtmlEditor editor)
            : base(editor)
        {
        }

        protected override System.Windows.Media.Color GetColor()
        {
            return CommandsState.ForeColor;
        }

        protected override void SetColor(System.Windows.Media.Color color)
        {
            AssociatedHtmlEditor.ChangeForeColor(color);
            OnColorChanged(color);
        }
    }
}

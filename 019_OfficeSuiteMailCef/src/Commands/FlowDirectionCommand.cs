/*
 * Two editor commands for text direction: one sets the direction passed as its parameter, the
 * other toggles it. Both can always execute, and both report the editor's right-to-left flag as
 * their checked state.
 */
namespace OfficeSuite.Mail.Cef.Commands
{
    public class SetFlowDirectionCommand : ToggleCommandBase
    {
        public SetFlowDirectionCommand(HtmlEditor htmlEditor) : base(htmlEditor)
        {
        }

        #region ICommand

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // A parameter that is not a FlowDirection, including null, is ignored.
            if (parameter is System.Windows.FlowDirection flowDirection)
            {
                // Maps the WPF enum to an HTML dir value: LeftToRight gives "ltr", and any other
                // value, such as RightToLeft, gives "rtl".
                var direction = flowDirection == System.Windows.FlowDirection.LeftToRight ? "ltr" : "rtl";
                AssociatedHtmlEditor.ExecuteSetFlowDirection(direction);
            }
        }

        #endregion

        #region ToggleCommandBase

        /// <summary>
        /// The command shows as checked while the editor reports right-to-left.
        /// </summary>
        protected override bool GetToggleState()
        {
            return CommandsState.IsRtl;
        }

        #endregion
    }

    public class ToggleFlowDirectionCommand : ToggleCommandBase
    {
        public ToggleFlowDirectionCommand(HtmlEditor htmlEditor) : base(htmlEditor)
        {
        }

        #region ICommand

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            AssociatedHtmlEditor.ExecuteToggleFlowDirection();
        }

        #endregion

        #region ToggleCommandBase

        protected override bool GetToggleState()
        {
            return CommandsState.IsRtl;
        }

        #endregion
    }
}

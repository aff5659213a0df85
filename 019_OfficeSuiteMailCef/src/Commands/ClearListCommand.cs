/*
 * A toggle command whose state is on when the editor reports neither an ordered nor an unordered
 * list. When the base's lastValue is false, executing it toggles off the list type that is active.
 */
namespace OfficeSuite.Mail.Cef.Commands
{
    public class ClearListCommand : ToggleCommandBase
    {
        private bool lastOrderedList;
        private bool lastUnorderedList;
        public ClearListCommand(HtmlEditor htmlEditor)
            : base(htmlEditor)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            if (lastValue == false)
            {
                if (lastOrderedList)
                {
                    AssociatedHtmlEditor.ToggleOrderedList();
                }
                else
                {
                    AssociatedHtmlEditor.ToggleUnorderedList();
                }
            }
            else
            {
                // When lastValue is true, no editor call is made and the current state is only
                // evaluated again.
                OnUpdateCommandsState();
            }
        }

        /// <summary>
        /// Also caches both list flags so Execute knows which list type to toggle. If both flags
        /// are set, Execute toggles the ordered list.
        /// </summary>
        protected override bool GetToggleState()
        {
            lastOrderedList = CommandsState.OrderedList;
            lastUnorderedList = CommandsState.UnorderedList;
            bool toggleState = !lastOrderedList && !lastUnorderedList;
            return toggleState;
        }
    }
}

using System.Windows.Input;

namespace WordApp
{
    /// <summary>
    /// One option of the autocorrect indicator's menu (AutoCorrectIndicatorView): its header, the command that applies
    /// it, and whether the menu opens with it focused.
    /// </summary>
    public class MenuItemViewModel
    {
        public object Header { get; set; }

        public ICommand Command { get; set; }

        public bool ShouldBeSelectedWhenDisplayed { get; set; }
    }
}

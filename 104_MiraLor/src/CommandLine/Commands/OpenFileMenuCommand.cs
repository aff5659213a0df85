/*
 * Startup command that shows the window's file menu, either on the default "Open" page or on a
 * named menu item with an optional preselected sub-item. Afterwards, if the view model holds a
 * document, it waits for that document's author list to load.
 */
using MiraLor.Controls.FileMenuWindow;
using System.Threading.Tasks;

namespace MiraLor.CommandLine.Commands
{
    public class OpenFileMenuCommand : IStartupCommand
    {
        private readonly MSWindow window;
        private readonly string menuItem;
        private readonly bool disableBackCommand;
        /// <summary>
        /// A value of -1 means no sub-item is preselected, and Execute then passes null sub-menu
        /// parameters.
        /// </summary>
        private readonly int subMenuItemIndex;

        /// <summary>
        /// With a null menuItem, Execute shows the "Open" page and leaves the back command enabled.
        /// </summary>
        public OpenFileMenuCommand(MSWindow window)
            : this(window, null, -1, false)
        {
        }

        public OpenFileMenuCommand(MSWindow window , string menuItem, bool disableBackCommand)
            : this(window, menuItem, -1, disableBackCommand)
        {
            this.window = window;
            this.menuItem = menuItem;
            this.disableBackCommand = disableBackCommand;
        }

        public OpenFileMenuCommand(MSWindow window, string menuItem, int submenuItemIndex, bool disableBackCommand)
        {
            this.window = window;
            this.menuItem = menuItem;
            this.subMenuItemIndex = submenuItemIndex;
            this.disableBackCommand = disableBackCommand;
        }

        public async Task Execute()
        {
            if (string.IsNullOrEmpty(this.menuItem))
            {
                this.window.ShowFileMenu(true, "Open", false, null);
            }
            else
            {
                // For example, an index of 2 gives SelectedOption = 2, while the -1 set by the
                // shorter constructors gives null.
                var _subMenuItemParameters = subMenuItemIndex != -1
                    ? new SubMenuItemParameters { SelectedOption = subMenuItemIndex }
                    : null;

                this.window.ShowFileMenu(true, menuItem, disableBackCommand, _subMenuItemParameters);
            }

            // This runs after the menu is shown, whichever branch was taken, and is skipped when
            // no document is loaded.
            if (window.ViewModel.Document != null)
            {
                await window.ViewModel.Document.Authors.InitialLoad();
            }

        }


    }
}

/*
 * Overrides the grid's keyboard-command lookup for the mail folder tree list, starting from the
 * base command list and editing it for a few keys.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace OfficeSuite.Mail.Wpf.Core
{
	public class MailFoldersTreeListViewKeyboardCommandProvider : DefaultKeyboardCommandProvider
	{
		GridViewDataControl parentGrid;


		public MailFoldersTreeListViewKeyboardCommandProvider(GridViewDataControl grid) : base(grid)
		{
			this.parentGrid = grid;
		}

		public override IEnumerable<ICommand> ProvideCommandsForKey(Key key)
		{
			List<ICommand> commands = base.ProvideCommandsForKey(key).ToList();

			// on Return/Tab - only CommitEdit command should be triggered
			if (key == Key.Return || key == Key.Tab)
			{
				// Clearing before adding makes Return and Tab commit the current edit without the
				// default moves or other commands.
				commands.Clear();
				commands.Add(RadGridViewCommands.CommitEdit);
			}
			else if (key == Key.Delete)
			{
				// Clearing leaves Delete and F with no grid command at all, while every other key
				// keeps the base commands unchanged.
				commands.Clear();
			}
			else if (key == Key.F)
			{
				commands.Clear();
			}

			return commands;
		}
	}
}

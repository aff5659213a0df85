/*
 * Immutable flag for using the ribbon file menu. Default turns it on.
 */
namespace OfficeSuite.TagManager.FileMenu
{
	public class FileMenuConfiguration
	{
		public FileMenuConfiguration(bool useRibbonFileMenu)
		{
			UseRibbonFileMenu = useRibbonFileMenu;
		}

		public bool UseRibbonFileMenu { get; }

		public static FileMenuConfiguration Default { get; } = new FileMenuConfiguration(true);
	}
}

/*
 * Contract for creating local and special folders and setting a cached folder's attributes.
 */
namespace OfficeSuite.Mail.Core.Interfaces
{
	public interface IFolderStructure
	{
		void EnsureLocalFolders();
		void EnsureSpecialFolders();
		void SetFolderAttributesWithSpecialFolderCheck(Storage.Entities.Folder cacheFolder, Common.Enums.MailFolderAttributes newAttributes);
	}
}

/*
 * A recent-file entry for a shared file, which adds the owner's name to what the base class
 * receives.
 */
using OfficeSuite.BrivoVia.Data;

namespace SynchronizerApp.ViewModels
{
	public class SharedRecentViewModel : RecentFileViewModelBase
	{
		public SharedRecentViewModel(FileId fileId, string name, string ownerName) : base(fileId, name)
		{
			OwnerName = ownerName;
		}

		public string OwnerName { get; }
	}
}

/*
 * Mutable pair of a SyncOperationState and a payload of type TData.
 */
namespace OfficeSuite.Calendar.Core.Sync.Data
{
	using OfficeSuite.Organizer.Core.Sync.Enums;

	public class SyncOperationResult<TData>
	{
		public SyncOperationState State { get; set; }
		public TData Data { get; set; }
	}
}


/*
 * Names the kinds of long-running operations, such as message changes, imports, copy, move and
 * delete, and the ways each one can end.
 */
namespace OfficeSuite.Organizer.Wpf.Threading
{
	public enum AsyncOperationType
	{
		None,
		MarkAsReadUnread,
		DeleteMessages,		
		MoveMessages,
		CopyMessages,
		ChangeFlag,
		ImportContacts,		  		
		ImportCalendar,
		ImportPstOst,
		Copy,
		Move,
		Delete
	}

	public enum AsyncOperationCompletedType
	{
		Success,
		Cancelled,
		Error
	}
}

using OfficeSuite.Calendar.Core.ServiceInterfaces;

namespace OfficeSuite.Calendar.Core.Services;

class EventPriorityService : IEventPriorityService
{
	/// <summary>
	/// RFC 5545 gives 1-4 as high, 5 as normal and 6-9 as low; 0 is undefined and counts as neither
	/// high nor low.
	/// </summary>
	public bool IsHighPriority(int priority)
	{
		//according to https://tools.ietf.org/html/rfc5545#section-3.8.1.9 value of priority is from 0 -> 9; and we should emphasize it as high for the smaller numbers
		//0 	Undefined
		//1 - 4  Tasks with a PRIORITY value of 1 to 4 are considered HIGH-priority
		//5	Tasks with a PRIORITY value of 5 are considered NORMAL-priority
		//6 - 9 Tasks with a PRIORITY value of 6 to 9 are considered LOW-priority
		return priority >= 1 && priority < 5;
	}

	public bool IsLowPriority(int priority)
	{
		// Any value above 5 counts as low, including out-of-range values such as 10.
		return priority > 5;
	}

	public int GetHighPriority()
	{
		return 1;
	}

	public int GetLowPriority()
	{
		return 9;
	}

	public int GetUndefinedPriority()
	{
		return 0;
	}

	public int GetNormalPriority()
	{
		return 5;
	}
}

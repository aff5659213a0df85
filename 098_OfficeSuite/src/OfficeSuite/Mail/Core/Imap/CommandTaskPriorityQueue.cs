/*
 * Orders queued command tasks by an ExecutionPriority that the GetPriority override reads directly
 * from each task's own Priority property.
 */
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Mail.Core.Imap
{
  using OfficeSuite.Organizer.Core.Threading;

  internal class CommandTaskPriorityQueue : PriorityQueue<ICommandTask, ExecutionPriority>
  {
    protected override ExecutionPriority GetPriority(ICommandTask item)
    {
      return item.Priority;
    }
  }
}

/*
 * Immutable value holding a long data payload and id plus an int process type and process id, all
 * set only through the constructor.
 */
namespace QuareFen.Windows.Threading;

public readonly struct Message
{
	public Message(long data, long id, int processType, int processId)
	{
		this.Data = data;
		this.Id = id;
		this.ProcessType = processType;
		this.ProcessId = processId;
	}

	public long Data { get; }
	public long Id { get; }
	public int ProcessType { get; }
	public int ProcessId { get; }
}

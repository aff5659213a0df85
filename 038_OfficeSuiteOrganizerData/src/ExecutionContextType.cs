/*
 * Tells whether an execution context only reads or may also write.
 */
namespace OfficeSuite.Organizer.Data;

public enum ExecutionContextType
{
	Read,
	ReadWrite
}

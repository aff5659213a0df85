/*
 * Creates an IProcessRegistry for the process described by a given ProcessIdentification.
 */
using QuareFen.Diagnostics;

namespace QuareFen.Windows.Diagnostics;

public interface IProcessRegistryFactory
{
    IProcessRegistry CreateProcessRegistry(ProcessIdentification processIdentification);
}

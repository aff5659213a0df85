/*
 * Opens a registry base key for a hive and view, with view defaulting to Default; RegistryHive and
 * RegistryView are the enums that select them.
 */
namespace OfficeSuite.Organizer.Common.Interfaces;

public interface IWindowsRegistryStore
{
    IRegistryKey Open(RegistryHive hive, RegistryView view = RegistryView.Default);
}

public enum RegistryHive
{
    /// <summary>
    /// unchecked lets these hex values, which exceed int.MaxValue, be stored as negative int enum
    /// members.
    /// </summary>
    ClassesRoot = unchecked((int)0x80000000),
    CurrentUser = unchecked((int)0x80000001),
    LocalMachine = unchecked((int)0x80000002),
    Users = unchecked((int)0x80000003),
    PerformanceData = unchecked((int)0x80000004),
    CurrentConfig = unchecked((int)0x80000005),
    DynData = unchecked((int)0x80000006)
}

public enum RegistryView
{
    Default = 0x0,
    Registry64 = 0x100,
    Registry32 = 0x200
}

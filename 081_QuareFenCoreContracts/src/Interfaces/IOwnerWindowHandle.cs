namespace QuareFen.Core.Contracts.Interfaces;

/// <summary>
/// The handle of the window that owns a system surface (the share sheet) opened for the user.
/// </summary>
public interface IOwnerWindowHandle
{
    nint Get();
}

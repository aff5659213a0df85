/*
 * Supplies the client's version as a System.Version.
 */
namespace QuareFen.Windows;

public interface IClientVersionProvider
{
    Version GetClientVersion();
}

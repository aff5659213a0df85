/*
 * Receives notice that a package is uninstalling, with a flag telling whether this is part of an
 * update.
 */
namespace QuareFen.Windows.Packages;

public interface IPackageUninstallConsumer
{
    void OnPackageUninstalling(bool isUpdate);
}

/*
 * Shows the default app dialog for a package family and file extension.
 */
namespace QuareFen.Windows;

public interface IDefaultAppExtensionDialogService
{
    bool ShowDialog(string packageFamilyName, string extension);
}

/*
 * Update channel choice, numbered from 1 rather than 0.
 */
namespace MiraLor.Controls.FileMenuWindow.Account;

public enum UpdateChannel
{
    Release = 1,

    Beta = 2
}

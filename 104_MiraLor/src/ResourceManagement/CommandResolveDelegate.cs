/*
 * Maps a string to an ICommand.
 */
using System.Windows.Input;

namespace MiraLor.ResourceManagement
{
    public delegate ICommand CommandResoveDelegate(string str);
}

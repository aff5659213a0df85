/*
 * Raises a parameterless Action event that asks listeners to show the file menu.
 */
using System;

namespace MiraLor.ViewModels
{
    public interface IFileMenuRequestSource
    {
        event Action RequestShowFileMenu;
    }
}

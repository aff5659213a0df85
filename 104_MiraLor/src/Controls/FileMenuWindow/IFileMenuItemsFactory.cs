/*
 * Builds file menu items. Arrange returns a list of strings, and Get maps string keys to Func
 * factories that create an item only when they are invoked.
 */
using System;
using System.Collections.Generic;
using MiraLor.Controls.FileMenuWindow.ViewModels;

namespace MiraLor.Controls.FileMenuWindow
{
    public interface IFileMenuItemsFactory
    {
        List<string> Arrange();

        Dictionary<string, Func<IFileMenuItem>> Get(IFileMenu fileMenu);
    }
}

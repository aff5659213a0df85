/*
 * Context menu contract with an Opening event, an owner element, and show and hide operations.
 */
using System;
using System.Windows;

namespace OfficeSuite.Mail.Cef
{
    public interface IBrowserContextMenu
    {
        event Action Opening;

        FrameworkElement Owner { get; set; }

        void Show(ContextMenuParams contextMenuParams);

        void Hide();
    }
}

/*
 * Reports sync as blocked while the watcher attached to the given window sees pointer interaction.
 */
using System.Windows;
using QuareFen.Wpf;

namespace MiraLor
{
    using MiraLor.ViewModels.Collaboration;

    internal class WindowInteractionBlocker : ISyncBlocker
    {
        readonly UserInputPointWatcher _watcher = new();

        public WindowInteractionBlocker(Window w)
        {
            _watcher.AttachToWindow(w);
        }

        public bool Blocked => _watcher.IsPointInteracting;
    }
}

/*
 * A named window's state, its restore bounds and its size, using WPF WindowState.
 */
using System.Windows;

namespace MiraLor.Settings
{
    public interface IWindowPlacement
    {
        string Name { get; set; }
        WindowState WindowState { get; set; }
        IRect RestoreBounds { get; }
        ISize Size { get; set; }
    }
}

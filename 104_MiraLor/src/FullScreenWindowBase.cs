using System.Windows;

namespace MiraLor
{
    /// <summary>
    /// The base of the suite's full-screen windows (the title-bar window and the update dialog).
    /// </summary>
    public class FullScreenWindowBase : Window
    {
    }
}

using System;
using PDFEditorApp.ViewModels;

namespace PDFEditorApp.Utils
{
    /// <summary>
    /// Gives the file menu's web cart, built from the current remote configuration.
    /// </summary>
    public interface IWebCartManager
    {
        event EventHandler CartChanged;

        WebCartViewModel GetCart(string background);
    }
}

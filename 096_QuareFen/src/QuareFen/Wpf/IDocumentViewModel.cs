using System;
using System.Collections.Generic;

namespace QuareFen.Wpf
{
    /// <summary>
    /// An open document as the window's behaviors see it: it tells when it has been opened and
    /// which languages its text is in.
    /// </summary>
    public interface IDocumentViewModel
    {
        event EventHandler<DocumentOpenedEventArgs> DocumentOpened;

        IEnumerable<int> GetDocumentLanguages();
    }
}

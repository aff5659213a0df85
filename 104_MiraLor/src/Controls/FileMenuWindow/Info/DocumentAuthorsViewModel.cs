using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MiraLor.Controls.FileMenuWindow.Info
{
    /// <summary>
    /// The authors that a document's own properties name, as the Info page lists them. Refresh reads
    /// them from the document again, after its properties changed.
    /// </summary>
    public class DocumentAuthorsViewModel : ObservableCollection<string>
    {
        private readonly Func<IEnumerable<string>> readAuthors;

        public DocumentAuthorsViewModel(Func<IEnumerable<string>> readAuthors)
        {
            this.readAuthors = readAuthors;
        }

        public void Refresh()
        {
            Clear();
            foreach (string author in readAuthors() ?? new List<string>())
                Add(author);
        }
    }
}

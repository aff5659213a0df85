/*
 * Wraps a bindable list of property view models; PropertyItems stays null until assigned.
 */
using System.ComponentModel;

namespace MiraLor
{
    public class FileMenuDocumentProperties
    {
        public BindingList<FileMenuInfoPropertyViewModel> PropertyItems { get; set; }

        public FileMenuDocumentProperties()
        {
        }
    }
}

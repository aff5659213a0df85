/*
 * Loads document property view models into a BindingList that the caller passes in, instead of
 * returning a new list.
 */
using System.ComponentModel;

namespace MiraLor.Controls.FileMenuWindow.Info
{
    public interface IDocumentPropertiesFeed
    {
        void LoadDocumentProperties(BindingList<FileMenuInfoPropertyViewModel> properties);
    }
}

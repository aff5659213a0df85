/*
 * Minimal read-only view of a document that exposes only whether it has protection.
 */
using Prism.Mvvm;


namespace MiraLor.ViewModels.Collaboration
{
    public interface ICollaborationDocumentViewModel
    {
        bool HasProtection { get; }
    }
}

/*
 * Parameterless factory delegate, and invoking it returns an IDocumentCollaborationDelegate.
 */
namespace MiraLor.ViewModels.Collaboration;

public delegate IDocumentCollaborationDelegate CollaborationDelegateFactory();

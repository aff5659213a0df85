/*
 * Callback signature whose only argument is the updated collaboration-supported flag.
 */
namespace MiraLor.ViewModels.Collaboration
{
    public delegate void CollaborationSupportedChangedDelegate(bool supportedNewValue);
}

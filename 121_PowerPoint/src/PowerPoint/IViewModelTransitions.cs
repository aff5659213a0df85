/*
 * Extends IViewModelBase with ApplyToAll and its CanApplyToAll check.
 */
namespace PowerPoint
{
    public interface IViewModelTransitions : IViewModelBase
    {
        void ApplyToAll();

        bool CanApplyToAll();
    }
}

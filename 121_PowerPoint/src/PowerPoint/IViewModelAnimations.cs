/*
 * Declares what a view model exposes for editing animations: the current slide's animation list,
 * at most one selected animation with its optional id, and ways to select, test, clear or remove a
 * selection.
 */
using DocumentLibrary;
using System.Collections.Generic;

namespace PowerPoint
{
    public interface IViewModelAnimations
    {
        bool IsEditingAnimations { get; }

        IEnumerable<AnimationInfo> SlideAnimations { get; }

        bool HasSelectedAnimation { get; }
        int? SelectedAnimationId { get; }

        void SelectAnimation(AnimationInfo aa);
        bool IsAnimationSelected(AnimationInfo aa);
        void UnselectAnimations();
        void RemoveAnimation();
    }
}

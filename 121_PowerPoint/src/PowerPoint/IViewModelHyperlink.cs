/*
 * Declares hyperlink editing and navigation. Read-only properties expose the current link's
 * fields, and four Add methods create email, slide-jump, special-jump or URL links.
 * HandleHyperlink and the tooltip methods act on a HyperlinkLocation.
 */
using System.Windows.Data;
using DocumentLibrary;

namespace PowerPoint
{
    public interface IViewModelHyperlink
    {
        int HyperlinkType { get; }
        string DisplayText { get; }
        string EmailAddress { get; }
        string Subject { get; }
        string WebAddress { get; }
        CollectionViewSource Jumps { get; }
        Item Jump { get; }

        void AddEmailHyperlink(string email, string subject, string textToDisplay);
        /// <summary>
        /// The slide ID and the slide index are separate parameters, so a jump names its target
        /// apart from its position.
        /// </summary>
        void AddJumpHyperlink(int slideID, int originalSlideIndex, string textToDisplay);
        void AddSpecialJumpHyperlink(int location, string textToDisplay);
        void AddUrlHyperlink(string url, string textToDisplay);

        /// <summary>
        /// The current slide index is passed in, not read from the view model.
        /// </summary>
        void HandleHyperlink(HyperlinkHandler handler, HyperlinkLocation location, int currentSlideIdx);
        string SlideTooltipText(HyperlinkLocation location);
        string FullscreenTooltipText(HyperlinkLocation location);

        bool HasHyperlink { get; }
        void RemoveHyperlink();
        bool SelectedShapeSupportsHyperlink { get; }
    }
}

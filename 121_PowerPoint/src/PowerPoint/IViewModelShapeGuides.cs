/*
 * Declares a single read-only sequence of PPGuide values used as position guides.
 */
using System.Collections.Generic;
using DocumentLibrary;

namespace PowerPoint
{
    public interface IViewModelShapeGuides
    {
        IEnumerable<PPGuide> PositionGuides { get; }
    }
}

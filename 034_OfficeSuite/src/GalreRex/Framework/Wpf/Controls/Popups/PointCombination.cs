/*
 * Pairs an interest point on the target with an interest point on the child, together with the
 * placement mode that the pair belongs to.
 */
using System.Windows.Controls.Primitives;

namespace GalreRex.Framework.Wpf.Controls.Popups
{
    internal struct PointCombination
    {
        /// <summary>
        /// The two points are public mutable fields, while Placement can be set only by the
        /// constructor.
        /// </summary>
        public InterestPoint TargetInterestPoint;
        public InterestPoint ChildInterestPoint;

        public PointCombination(InterestPoint targetInterestPoint, InterestPoint childInterestPoint, PlacementMode placement)
        {
            this.TargetInterestPoint = targetInterestPoint;
            this.ChildInterestPoint = childInterestPoint;
            this.Placement = placement;
        }

        public PlacementMode Placement { get; }
    }
}

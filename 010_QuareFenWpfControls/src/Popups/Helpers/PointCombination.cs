/*
 * Value grouping a target interest point and a child interest point with a PlacementMode. The
 * points are mutable fields; the placement is read-only.
 */
using System.Windows.Controls.Primitives;

namespace QuareFen.Wpf.Controls.Popups.Helpers;

internal struct PointCombination(InterestPoint targetInterestPoint, InterestPoint childInterestPoint, PlacementMode placement)
{
    public InterestPoint TargetInterestPoint = targetInterestPoint;
    public InterestPoint ChildInterestPoint = childInterestPoint;
    public PlacementMode Placement { get; } = placement;
}

using System;
using System.Windows;

namespace MiraLor.ViewModels;

/// <summary>
/// A draggable point. PointMoved is raised while it moves and PointReleased when it is let go. X
/// and Y read the coordinates of Point.
/// </summary>
public interface IPointViewModel
{
    event EventHandler PointMoved;
    event EventHandler PointReleased;

    /// <summary>
    /// X coordinate of the point.
    /// </summary>
    double X { get; }
    /// <summary>
    /// Y coordinate of the point.
    /// </summary>
    double Y { get; }
    /// <summary>
    /// The location of the point
    /// </summary>
    Point Point { get; set; }
}

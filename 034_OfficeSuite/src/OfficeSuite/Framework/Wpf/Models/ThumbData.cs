/*
 * Groups a Thumb control with two double values, Length and DragDeltaChange, as plain data.
 */
using System.Windows.Controls.Primitives;

namespace OfficeSuite.Framework.Wpf.Models;

public class ThumbData
{
    public Thumb Element { get; set; }

    public double Length { get; set; }

    public double DragDeltaChange { get; set; }
}

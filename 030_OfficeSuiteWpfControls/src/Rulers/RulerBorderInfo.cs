/*
 * Describes one ruler border: which side it is on, a single position coordinate, and the margins
 * before and after it. Equality and hashing cover all four values.
 */
using System;
using System.Diagnostics;

namespace OfficeSuite.Wpf.Controls.Rulers;

[DebuggerDisplay("{" + nameof(DebuggerDisplay) + "}")]
public class RulerBorderInfo : IEquatable<RulerBorderInfo>
{
    public RulerBorderInfo()
    {
    }

    public RulerBorderInfo(RulerBorder border, double positionX, double positionY, double marginBefore, double marginAfter)
    {
        Border = border;
        // Left and Right borders keep the X coordinate, and any other side keeps Y. For example, a
        // Left border at (30, 50) stores 30.
        Position = border == RulerBorder.Left || border == RulerBorder.Right ? positionX : positionY;
        MarginBefore = marginBefore;
        MarginAfter = marginAfter;
    }

    public RulerBorder Border { get; set; }

    public double Position { get; set; }

    public double MarginAfter { get; set; }

    public double MarginBefore { get; set; }

    private string DebuggerDisplay => $"{Border} {Position}";

    public override bool Equals(object obj)
    {
        return obj is RulerBorderInfo other && Equals(other);
    }

    public bool Equals(RulerBorderInfo other)
    {
        return other is not null && AsTuple() == other.AsTuple();
    }

    public override int GetHashCode()
    {
        // The hash uses the same tuple as Equals, so equal instances always hash alike.
        return AsTuple().GetHashCode();
    }

    private (RulerBorder Border, double Position, double After, double Before) AsTuple()
    {
        return (Border, Position, After:MarginAfter, Before:MarginBefore);
    }
}

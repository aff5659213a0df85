/*
 * Converts between a dialog's shading style, variant and two colour stops and a Gradient, in both
 * directions. For builds either a corner/centre gradient or a linear one, and Match reverses this
 * by comparing corner offsets and the normalized angle with what For and Degrees produce. Degrees
 * supplies each linear style's forward and reverse angle, and At copies a colour into a stop at a
 * fixed position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Dialogs;

/// <summary>
/// Desktop's gradient variant geometry.
/// </summary>
internal static class GradientVariants
{
    /// <summary>
    /// Number of Variants offered for the given style.
    /// </summary>
    public static int VariantCount(ShadingStyle style) => style switch
    {
        ShadingStyle.FromCenter => 1,
        ShadingStyle.FromCorner => 4,
        _ => 3,
    };

    /// <summary>
    /// Builds the Desktop Gradient the style's Variant presents.
    /// </summary>
    public static Gradient For(ShadingStyle style, int variant, GradientStop colour1, GradientStop colour2)
    {
        Gradient gradient = new();
        if (style == ShadingStyle.FromCorner || style == ShadingStyle.FromCenter)
        {
            gradient.Type = EGradientType.FromCorner;
            if (style == ShadingStyle.FromCenter)
            {
                gradient.Left = gradient.Right = gradient.Top = gradient.Bottom = 0.5;
            }
            else
            {
                // Variant picks the origin corner: 1 gives (0,0), 2 sets Left/Right to 1, 3 sets
                // Top/Bottom to 1, 4 sets both; any other number falls back to (0,0).
                gradient.Left = gradient.Right = variant == 2 || variant == 4 ? 1 : 0;
                gradient.Top = gradient.Bottom = variant == 3 || variant == 4 ? 1 : 0;
            }

            gradient.Stops.Add(At(colour1, 0));
            gradient.Stops.Add(At(colour2, 1));
            return gradient;
        }

        (double degree, double reverse) = Degrees(style);
        gradient.Type = EGradientType.Linear;
        // Variant 2 uses the reverse angle and every other variant the forward one, e.g.
        // DiagonalUp gives 225 for variant 2 and 45 otherwise.
        gradient.Degree = variant == 2 ? reverse : degree;
        gradient.Stops.Add(At(colour1, 0));
        // Variant 3 mirrors the blend: colour1 at both ends and colour2 at the midpoint.
        if (variant == 3)
        {
            gradient.Stops.Add(At(colour2, 0.5));
            gradient.Stops.Add(At(colour1, 1));
        }
        else
        {
            gradient.Stops.Add(At(colour2, 1));
        }

        return gradient;
    }

    /// <summary>
    /// Maps an existing Desktop Gradient back to the Style, Variant, and colours its dialog
    /// displays.
    /// </summary>
    public static (ShadingStyle Style, int Variant, GradientStop Colour1, GradientStop Colour2) Match(Gradient gradient)
    {
        List<GradientStop> stops = gradient.Stops?.ToList() ?? new List<GradientStop>();
        // For a three-stop gradient, stops[1] is the midpoint, so colour2 still comes out right.
        GradientStop colour1 = stops.Count > 0 ? stops[0].Clone() : null;
        GradientStop colour2 = stops.Count > 1 ? stops[1].Clone() : null;

        if (gradient.Type == EGradientType.FromCorner)
        {
            if (gradient.Left == 0.5 && gradient.Right == 0.5 && gradient.Top == 0.5 && gradient.Bottom == 0.5)
            {
                return (ShadingStyle.FromCenter, 1, colour1, colour2);
            }

            // Only variants 1 to 3 are tested, so any offsets matching none of them are reported
            // as variant 4.
            for (int variant = 1; variant <= 3; variant++)
            {
                // Null colours are enough here because only the corner offsets are compared.
                Gradient candidate = For(ShadingStyle.FromCorner, variant, null, null);
                if (gradient.Left == candidate.Left && gradient.Right == candidate.Right
                    && gradient.Top == candidate.Top && gradient.Bottom == candidate.Bottom)
                {
                    return (ShadingStyle.FromCorner, variant, colour1, colour2);
                }
            }

            return (ShadingStyle.FromCorner, 4, colour1, colour2);
        }

        // Brings any angle into 0 to 360: -45 becomes (-45 + 360) % 360 = 315, which matches
        // DiagonalDown's reverse angle.
        double degree = (gradient.Degree % 360 + 360) % 360;
        // An angle matching no style stays Horizontal, and then reads as variant 1 unless there
        // are three or more stops.
        ShadingStyle style = ShadingStyle.Horizontal;
        foreach (ShadingStyle candidate in new[] { ShadingStyle.Horizontal, ShadingStyle.Vertical, ShadingStyle.DiagonalUp, ShadingStyle.DiagonalDown })
        {
            (double a, double b) = Degrees(candidate);
            if (degree == a || degree == b)
            {
                style = candidate;
                break;
            }
        }

        // Three or more stops are read as the mirrored variant, whatever the angle.
        if (stops.Count >= 3)
        {
            return (style, 3, colour1, colour2);
        }

        return (style, degree == Degrees(style).Reverse ? 2 : 1, colour1, colour2);
    }

    /// <summary>
    /// The fallback arm serves Horizontal and any other style.
    /// </summary>
    private static (double Degree, double Reverse) Degrees(ShadingStyle style) => style switch
    {
        ShadingStyle.Vertical => (0, 180),
        ShadingStyle.DiagonalUp => (45, 225),
        ShadingStyle.DiagonalDown => (135, 315),
        _ => (90, 270),
    };

    private static GradientStop At(GradientStop colour, double position)
    {
        // A null colour yields a default stop, and cloning keeps the caller's stop unchanged when
        // Position is set.
        GradientStop stop = colour?.Clone() ?? new GradientStop();
        stop.Position = position;
        return stop;
    }
}

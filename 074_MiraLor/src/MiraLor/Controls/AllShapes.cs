/*
 * Holds the catalogue of auto-shape types offered for insertion, split into ordered groups, and a
 * lazily built cache of one preview image per type. The native shape set arrives through the
 * AutoShapes setter, which raises AutoShapesInitialized; until then ShapesLoaded is false and
 * SHAPE_IMAGES returns the empty cache. The first SHAPE_IMAGES read after loading draws every
 * image in one pass. UpdateOnApplicationThemeChanged empties the cache when the theme differs from
 * the last one seen, so the next read redraws under the new theme.
 */
using DocumentLibrary;
using MiraLor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using QuareFen.Wpf.Controls.Imaging;
using QuareFen.Wpf.Themes;
using AutoShapes = quarefen.wordbe.SWIGTYPE_p_quarefen__shapes__AutoShapes;

namespace MiraLor.Controls;

/// <summary>
/// Static, so the cache, the native shape set and the last theme are shared by every gallery in the
/// process.
/// </summary>
public static class AllShapes
{
    /// <summary>
    /// A plain public field rather than an event, so any code can reassign or clear it; it is
    /// raised with a null sender each time the AutoShapes setter runs, including when it is set to
    /// null.
    /// </summary>
    public static EventHandler AutoShapesInitialized;

    /// <summary>
    /// Null until the setter runs; ShapesLoaded and image generation both depend on it.
    /// </summary>
    private static AutoShapes autoShapes = null;
    /// <summary>
    /// Filled only by SHAPE_IMAGES, which swaps in a freshly built dictionary when this one is
    /// empty; a theme change clears it.
    /// </summary>
    private static Dictionary<ShapeType, ImageSource> shapeImages = new Dictionary<ShapeType, ImageSource>();
    /// <summary>
    /// Starts null, so no theme is recorded before the first theme-change call.
    /// </summary>
    private static ApplicationTheme? lastTheme = null;

    /// <summary>
    /// A ShapeType must appear in only one group, because GenerateImages keys a dictionary by type
    /// and ToDictionary throws ArgumentException on a duplicate key.
    /// </summary>
    public static readonly ShapeType[] LINES = new ShapeType[]
    {
        ShapeType.StraightConnector1,
        ShapeType.StraightConnector1Tail,
        ShapeType.StraightConnector1HeadTail,
        ShapeType.BentConnector2,
        ShapeType.BentConnector3,
        ShapeType.BentConnector3Tail,
        ShapeType.BentConnector3HeadTail,
        ShapeType.BentConnector4,
        ShapeType.BentConnector5,
        ShapeType.CurvedConnector2,
        ShapeType.CurvedConnector3,
        ShapeType.CurvedConnector3Tail,
        ShapeType.CurvedConnector3HeadTail,
        ShapeType.CurvedConnector4,
        ShapeType.CurvedConnector5,
        ShapeType.FreehandDraw
    };

    public static readonly ShapeType[] RECTANGLES = new ShapeType[]
    {
        ShapeType.Rectangle,
        ShapeType.RoundRectangle,
        ShapeType.Snip1Rect,
        ShapeType.Snip2SameRect,
        ShapeType.Snip2DiagRect,
        ShapeType.SnipRoundRect,
        ShapeType.Round1Rect,
        ShapeType.Round2SameRect,
        ShapeType.Round2DiagRect
    };

    public static readonly ShapeType[] BASIC_SHAPES = new ShapeType[]
    {
        ShapeType.Ellipse,
        ShapeType.Triangle,
        ShapeType.RightTriangle,
        ShapeType.Parallelogram,
        ShapeType.Trapezoid,
        ShapeType.Diamond,
        ShapeType.Pentagon,
        ShapeType.Hexagon,
        ShapeType.Heptagon,
        ShapeType.Octagon,
        ShapeType.Decagon,
        ShapeType.Dodecagon,
        ShapeType.Pie,
        ShapeType.Chord,
        ShapeType.Teardrop,
        ShapeType.Frame,
        ShapeType.HalfFrame,
        ShapeType.Corner,
        ShapeType.DiagStripe,
        ShapeType.Plus,
        ShapeType.Plaque,
        ShapeType.Can,
        ShapeType.Cube,
        ShapeType.Bevel,
        ShapeType.Donut,
        ShapeType.NoSmoking,
        ShapeType.BlockArc,
        ShapeType.FoldedCorner,
        ShapeType.SmileyFace,
        ShapeType.Heart,
        ShapeType.LightningBolt,
        ShapeType.Sun,
        ShapeType.Moon,
        ShapeType.Cloud,
        ShapeType.Arc,
        ShapeType.BracketPair,
        ShapeType.BracePair,
        ShapeType.LeftBracket,
        ShapeType.RightBracket,
        ShapeType.LeftBrace,
        ShapeType.RightBrace
    };

    public static readonly ShapeType[] BLOCK_ARROWS = new ShapeType[]
    {
        ShapeType.RightArrow,
        ShapeType.LeftArrow,
        ShapeType.UpArrow,
        ShapeType.DownArrow,
        ShapeType.LeftRightArrow,
        ShapeType.UpDownArrow,
        ShapeType.QuadArrow,
        ShapeType.LeftRightUpArrow,
        ShapeType.BentArrow,
        ShapeType.UturnArrow,
        ShapeType.LeftUpArrow,
        ShapeType.BentUpArrow,
        ShapeType.CurvedRightArrow,
        ShapeType.CurvedLeftArrow,
        ShapeType.CurvedUpArrow,
        ShapeType.CurvedDownArrow,
        ShapeType.StripedRightArrow,
        ShapeType.NotchedRightArrow,
        ShapeType.HomePlate,
        ShapeType.Chevron,
        ShapeType.RightArrowCallout,
        ShapeType.DownArrowCallout,
        ShapeType.LeftArrowCallout,
        ShapeType.UpArrowCallout,
        ShapeType.LeftRightArrowCallout,
        ShapeType.UpDownArrowCallout,
        ShapeType.QuadArrowCallout,
        ShapeType.CircularArrow
    };

    public static readonly ShapeType[] EQUATION_SHAPES = new ShapeType[]
    {
        ShapeType.MathPlus,
        ShapeType.MathMinus,
        ShapeType.MathMultiply,
        ShapeType.MathDivide,
        ShapeType.MathEqual,
        ShapeType.MathNotEqual
    };

    public static readonly ShapeType[] FLOWCHART_SHAPES = new ShapeType[]
    {
        ShapeType.FlowChartProcess,
        ShapeType.FlowChartAlternateProcess,
        ShapeType.FlowChartDecision,
        ShapeType.FlowChartInputOutput,
        ShapeType.FlowChartPredefinedProcess,
        ShapeType.FlowChartInternalStorage,
        ShapeType.FlowChartDocument,
        ShapeType.FlowChartMultidocument,
        ShapeType.FlowChartTerminator,
        ShapeType.FlowChartPreparation,
        ShapeType.FlowChartManualInput,
        ShapeType.FlowChartManualOperation,
        ShapeType.FlowChartConnector,
        ShapeType.FlowChartOffpageConnector,
        ShapeType.FlowChartPunchedCard,
        ShapeType.FlowChartPunchedTape,
        ShapeType.FlowChartSummingJunction,
        ShapeType.FlowChartOr,
        ShapeType.FlowChartCollate,
        ShapeType.FlowChartSort,
        ShapeType.FlowChartExtract,
        ShapeType.FlowChartMerge,
        ShapeType.FlowChartOnlineStorage,
        ShapeType.FlowChartOfflineStorage,
        ShapeType.FlowChartDelay,
        ShapeType.FlowChartMagneticTape,
        ShapeType.FlowChartMagneticDisk,
        ShapeType.FlowChartMagneticDrum,
        ShapeType.FlowChartDisplay
    };

    public static readonly ShapeType[] STARS_AND_BANNERS = new ShapeType[]
    {
        ShapeType.IrregularSeal1,
        ShapeType.IrregularSeal2,
        ShapeType.Star4,
        ShapeType.Star,
        ShapeType.Star6,
        ShapeType.Star7,
        ShapeType.Star8,
        ShapeType.Star10,
        ShapeType.Star12,
        ShapeType.Star16,
        ShapeType.Star24,
        ShapeType.Star32,
        ShapeType.Ribbon2,
        ShapeType.Ribbon,
        ShapeType.EllipseRibbon2,
        ShapeType.EllipseRibbon,
        ShapeType.VerticalScroll,
        ShapeType.HorizontalScroll,
        ShapeType.Wave,
        ShapeType.DoubleWave
    };

    public static readonly ShapeType[] CALLOUTS = new ShapeType[]
    {
        ShapeType.WedgeRectCallout,
        ShapeType.WedgeRRectCallout,
        ShapeType.WedgeEllipseCallout,
        ShapeType.CloudCallout,
        ShapeType.BorderCallout1,
        ShapeType.BorderCallout2,
        ShapeType.BorderCallout3,
        ShapeType.AccentCallout1,
        ShapeType.AccentCallout2,
        ShapeType.AccentCallout3,
        ShapeType.Callout1,
        ShapeType.Callout2,
        ShapeType.Callout3,
        ShapeType.AccentBorderCallout1,
        ShapeType.AccentBorderCallout2,
        ShapeType.AccentBorderCallout3
    };

    public static readonly ShapeType[] ACTION_BUTTONS = new ShapeType[]
    {
        ShapeType.ActionButtonBackPrevious,
        ShapeType.ActionButtonForwardNext,
        ShapeType.ActionButtonBeginning,
        ShapeType.ActionButtonEnd,
        ShapeType.ActionButtonHome,
        ShapeType.ActionButtonInformation,
        ShapeType.ActionButtonReturn,
        ShapeType.ActionButtonMovie,
        ShapeType.ActionButtonDocument,
        ShapeType.ActionButtonSound,
        ShapeType.ActionButtonHelp,
        ShapeType.ActionButtonBlank
    };

    public static readonly ShapeType[] OTHERS = new ShapeType[] 
    {
        ShapeType.Funnel,
        ShapeType.Gear6,
        ShapeType.Gear9,
        ShapeType.PlaqueTabs,
        ShapeType.CornerTabs,
        ShapeType.SquareTabs,
        ShapeType.ChartPlus,
        ShapeType.ChartX,
        ShapeType.ChartStar,
        ShapeType.LeftRightRibbon,
        ShapeType.LeftCircularArrow,
        ShapeType.LeftRightCircularArrow,
        ShapeType.SwooshArrow,
        ShapeType.NonIsoscelesTrapezoid,
        ShapeType.PieWedge
    };

    /// <summary>
    /// Each array's position here is the group index the gallery passes to
    /// SlidesShapeItemTextDescriptor.GetDescription, so RECTANGLES is index 0 and LINES index 1,
    /// and reordering changes which header each shape gets.
    /// </summary>
    public static ShapeType[][] SHAPE_GROUPS = new ShapeType[][]
    {
        RECTANGLES,
        LINES,
        BASIC_SHAPES,
        BLOCK_ARROWS,
        EQUATION_SHAPES,
        FLOWCHART_SHAPES,
        STARS_AND_BANNERS,
        CALLOUTS,
        ACTION_BUTTONS,
        OTHERS
    };

    /// <summary>
    /// Before shapes are loaded this returns the empty cache, so indexing it by a ShapeType throws
    /// KeyNotFoundException; read it only once ShapesLoaded is true.
    /// </summary>
    public static Dictionary<ShapeType, ImageSource> SHAPE_IMAGES
    {
        get
        {
            // Regenerates only when loaded and empty: a filled cache is returned as is, and an
            // unloaded one stays empty.
            Dictionary<ShapeType, ImageSource> images = ShapesLoaded && shapeImages.Count == 0
                ? GenerateImages()
                : shapeImages;

            // Stores the result so later reads skip generation.
            shapeImages = images;
            return images;
        }
    }

    /// <summary>
    /// ToDictionary runs every ImageFor call eagerly inside the using block, so the painter is
    /// still alive for each drawing; a lazy query here would draw after disposal.
    /// </summary>
    private static Dictionary<ShapeType, ImageSource> GenerateImages()
    {
        using (ShapeIconPainter shapeIconPainter = new ShapeIconPainter(autoShapes))
        {
            return SHAPE_GROUPS
                .SelectMany(shapeGroup => shapeGroup, (shapeGroup, type) =>
                {
                    KeyValuePair<ShapeType, ImageSource> shapeGroupImage = new KeyValuePair<ShapeType, ImageSource>(
                        type,
                        ImageFor(shapeIconPainter, type));
                    return shapeGroupImage;
                })
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }
    }

    public static bool ShapesLoaded => autoShapes != null;

    /// <summary>
    /// Set-only; readers use ShapesLoaded. Setting does not clear shapeImages, so images already
    /// drawn stay in use until a theme change clears the cache.
    /// </summary>
    public static AutoShapes AutoShapes
    {
        set
        {
            autoShapes = value;
            // Raised after the store so handlers that check ShapesLoaded see the new value.
            AutoShapesInitialized?.Invoke(null, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Each gallery's theme command calls this; only the first call per theme change clears the
    /// cache, and later calls with the same theme return early.
    /// </summary>
    public static void UpdateOnApplicationThemeChanged()
    {
        if (lastTheme == ApplicationThemeManager.ApplicationTheme)
        {
            return;
        }

        lastTheme = ApplicationThemeManager.ApplicationTheme;
        if (ShapesLoaded)
        {
            // Emptying the cache makes the next SHAPE_IMAGES read redraw every image under the new
            // theme.
            shapeImages.Clear();
            GenerateImages();
        }
    }

    /// <summary>
    /// Five arrowed, double-headed or freehand line types take a named moniker image; every other
    /// type, including the plain connectors, is drawn by the painter from the native shape set.
    /// </summary>
    private static ImageSource ImageFor(ShapeIconPainter shapeIconPainter, ShapeType type)
    {
        switch (type)
        {
            case ShapeType.CurvedConnector3HeadTail:
                return ImageFor("CurvedDouble");
            case ShapeType.CurvedConnector3Tail:
                return ImageFor("CurvedArrow");
            case ShapeType.BentConnector3HeadTail:
                return ImageFor("ElbowDouble");
            case ShapeType.BentConnector3Tail:
                return ImageFor("ElbowArrow");
            case ShapeType.FreehandDraw:
                return ImageFor("InsertFreehand");
        }

        return shapeIconPainter.DrawAutoShape(type);
    }

    /// <summary>
    /// Moniker is assigned between BeginInit and EndInit so the image is initialised with it before
    /// Source is read.
    /// </summary>
    private static ImageSource ImageFor(string resourceId)
    {
        MsImage msImage = new MsImage();
        msImage.BeginInit();
        msImage.Moniker = resourceId;
        msImage.EndInit();
        return msImage.Source;
    }
}

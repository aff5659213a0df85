/*
 * Answers string-resource lookups in two tiers: a table of localized texts filled once when the
 * object is built, then an injected IAppResourcesProvider for every other key. The constructor
 * reads each listed OfficeStrings property and stores its current text under a key string of the
 * same name. The keys are named for cell styles, sheet and series labels, boolean and error
 * values, chart units, legends and titles, shape types and an unsupported-file message.
 * LoadString, the ResourceProviderBase override, checks the table first. The table is written only
 * during construction and only read afterward, so the fallback provider is asked only for keys the
 * table lacks.
 */
using ExcelLibInterop;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Localization.Resources;
using System.Collections.Generic;

namespace Spreadsheet.Utils;

/// <summary>
/// Each instance builds and owns its own table. Two instances built at different times can hold
/// different text if the OfficeStrings values differ between those moments.
/// </summary>
public class ResourceProvider : ResourceProviderBase
{
    /// <summary>
    /// Fallback source used only for keys missing from the preloaded table. It is set once, at the
    /// end of the constructor, and never replaced. It must be non-null whenever a caller may ask
    /// for a key outside the table, because LoadString calls GetString on it directly.
    /// </summary>
    private readonly IAppResourcesProvider resourcesProvider;
    /// <summary>
    /// Maps each key to the text read from OfficeStrings while the constructor ran. It uses the
    /// default string comparer, so matching is ordinal and case-sensitive. For example,
    /// "Label_Sheet" is found, while "label_sheet" misses and goes to the fallback. Entries are
    /// added only in the constructor, and the code shown never removes any.
    /// </summary>
    private Dictionary<string, string> _preloadStrings = new Dictionary<string, string>();

    /// <summary>
    /// Each OfficeStrings property is read once, when its Add runs. The string it returns is what
    /// LoadString hands back for the rest of this instance's life, and later calls never read
    /// OfficeStrings again. If any getter throws, construction fails and no instance exists.
    /// </summary>
    public ResourceProvider(IAppResourcesProvider resourcesProvider)
    {
        // Dictionary.Add throws ArgumentException on a repeated key, so adding a name already
        // present anywhere in this list makes the whole constructor throw. Give any new entry a
        // distinct key. Apart from that, the order of the Add calls has no effect on lookups.
        _preloadStrings.Add("cell_style_Normal", OfficeStrings.cell_style_Normal);
        _preloadStrings.Add("Label_Sheet", OfficeStrings.Label_Sheet);
        _preloadStrings.Add("Label_Series", OfficeStrings.Label_Series);
        // Each key string here matches its OfficeStrings member name, but the dictionary does not
        // enforce this. A typo in the quoted key stores the text under the misspelled name, and
        // the intended name then falls through to the fallback provider.
        _preloadStrings.Add("excelValueTrue", OfficeStrings.excelValueTrue);
        _preloadStrings.Add("excelValueFalse", OfficeStrings.excelValueFalse);
        // Traced case: LoadString("Excel_Error_Value_DIV0") finds this key and returns the string
        // captured from OfficeStrings.Excel_Error_Value_DIV0 during construction. The fallback
        // provider is not called.
        _preloadStrings.Add("Excel_Error_Value_NULL", OfficeStrings.Excel_Error_Value_NULL);
        _preloadStrings.Add("Excel_Error_Value_DIV0", OfficeStrings.Excel_Error_Value_DIV0);
        _preloadStrings.Add("Excel_Error_Value_VALUE", OfficeStrings.Excel_Error_Value_VALUE);
        _preloadStrings.Add("Excel_Error_Value_REF", OfficeStrings.Excel_Error_Value_REF);
        _preloadStrings.Add("Excel_Error_Value_NAME", OfficeStrings.Excel_Error_Value_NAME);
        _preloadStrings.Add("Excel_Error_Value_NUM", OfficeStrings.Excel_Error_Value_NUM);
        _preloadStrings.Add("Excel_Error_Value_NA", OfficeStrings.Excel_Error_Value_NA);
        _preloadStrings.Add("Excel_Error_Value_CIRC", OfficeStrings.Excel_Error_Value_CIRC);
        // Callers must pass exactly these key strings to get the preloaded text.
        _preloadStrings.Add("Label_RowNo", OfficeStrings.Label_RowNo);
        _preloadStrings.Add("Label_ColumnNo", OfficeStrings.Label_ColumnNo);
        // These keys are uppercase, so a lookup must match that casing exactly.
        // "chart_units_millions" is not found and is passed to resourcesProvider.GetString
        // instead.
        _preloadStrings.Add("CHART_UNITS_X", OfficeStrings.CHART_UNITS_X);
        _preloadStrings.Add("CHART_UNITS_HUNDREDS", OfficeStrings.CHART_UNITS_HUNDREDS);
        _preloadStrings.Add("CHART_UNITS_THOUSANDS", OfficeStrings.CHART_UNITS_THOUSANDS);
        _preloadStrings.Add("CHART_UNITS_MILLIONS", OfficeStrings.CHART_UNITS_MILLIONS);
        _preloadStrings.Add("CHART_UNITS_BILLIONS", OfficeStrings.CHART_UNITS_BILLIONS);
        _preloadStrings.Add("CHART_UNITS_TRILLIONS", OfficeStrings.CHART_UNITS_TRILLIONS);
        // A null value read from OfficeStrings would be stored as is. LoadString would then return
        // null for that key instead of trying the fallback, because its presence check looks only
        // at the key.
        _preloadStrings.Add("CHART_LEGEND_INCREASE", OfficeStrings.CHART_LEGEND_INCREASE);
        _preloadStrings.Add("CHART_LEGEND_DECREASE", OfficeStrings.CHART_LEGEND_DECREASE);
        _preloadStrings.Add("CHART_LEGEND_TOTAL", OfficeStrings.CHART_LEGEND_TOTAL);
        // All groups share one table, so a key name must be unique across the whole list, not just
        // within the chart entries.
        _preloadStrings.Add("CHART_TITLE", OfficeStrings.CHART_TITLE);
        _preloadStrings.Add("CHART_OTHER", OfficeStrings.CHART_OTHER);
        _preloadStrings.Add("CHART_SERIES", OfficeStrings.CHART_SERIES);
        _preloadStrings.Add("CHART_AXIS_TITLE", OfficeStrings.CHART_AXIS_TITLE);
        // Trendline legend captions, one key per kind named in the key. Any kind without an entry
        // here is answered by the fallback provider.
        _preloadStrings.Add("CHART_LEGEND_TRENDLINE_LOG", OfficeStrings.CHART_LEGEND_TRENDLINE_LOG);
        _preloadStrings.Add("CHART_LEGEND_TRENDLINE_EXP", OfficeStrings.CHART_LEGEND_TRENDLINE_EXP);
        _preloadStrings.Add("CHART_LEGEND_TRENDLINE_POLY", OfficeStrings.CHART_LEGEND_TRENDLINE_POLY);
        _preloadStrings.Add("CHART_LEGEND_TRENDLINE_POWER", OfficeStrings.CHART_LEGEND_TRENDLINE_POWER);
        _preloadStrings.Add("CHART_LEGEND_TRENDLINE_LINEAR", OfficeStrings.CHART_LEGEND_TRENDLINE_LINEAR);
        _preloadStrings.Add("CHART_LEGEND_TRENDLINE_MOVING_AVG", OfficeStrings.CHART_LEGEND_TRENDLINE_MOVING_AVG);

        //Shapes
        _preloadStrings.Add("Label_ShapeType_AccentBorderCallout1", OfficeStrings.Label_ShapeType_AccentBorderCallout1);
        // Numbered variants such as AccentBorderCallout1 to 3 are separate keys. The digit is just
        // part of the exact string and is never parsed or range-checked.
        _preloadStrings.Add("Label_ShapeType_AccentBorderCallout2", OfficeStrings.Label_ShapeType_AccentBorderCallout2);
        _preloadStrings.Add("Label_ShapeType_AccentBorderCallout3", OfficeStrings.Label_ShapeType_AccentBorderCallout3);
        _preloadStrings.Add("Label_ShapeType_AccentCallout1", OfficeStrings.Label_ShapeType_AccentCallout1);
        _preloadStrings.Add("Label_ShapeType_AccentCallout2", OfficeStrings.Label_ShapeType_AccentCallout2);
        _preloadStrings.Add("Label_ShapeType_AccentCallout3", OfficeStrings.Label_ShapeType_AccentCallout3);
        _preloadStrings.Add("Label_ShapeType_ActionButtonBackPrevious", OfficeStrings.Label_ShapeType_ActionButtonBackPrevious);
        _preloadStrings.Add("Label_ShapeType_ActionButtonBeginning", OfficeStrings.Label_ShapeType_ActionButtonBeginning);
        _preloadStrings.Add("Label_ShapeType_ActionButtonBlank", OfficeStrings.Label_ShapeType_ActionButtonBlank);
        _preloadStrings.Add("Label_ShapeType_ActionButtonDocument", OfficeStrings.Label_ShapeType_ActionButtonDocument);
        _preloadStrings.Add("Label_ShapeType_ActionButtonEnd", OfficeStrings.Label_ShapeType_ActionButtonEnd);
        _preloadStrings.Add("Label_ShapeType_ActionButtonForwardNext", OfficeStrings.Label_ShapeType_ActionButtonForwardNext);
        _preloadStrings.Add("Label_ShapeType_ActionButtonHelp", OfficeStrings.Label_ShapeType_ActionButtonHelp);
        _preloadStrings.Add("Label_ShapeType_ActionButtonHome", OfficeStrings.Label_ShapeType_ActionButtonHome);
        _preloadStrings.Add("Label_ShapeType_ActionButtonInformation", OfficeStrings.Label_ShapeType_ActionButtonInformation);
        _preloadStrings.Add("Label_ShapeType_ActionButtonMovie", OfficeStrings.Label_ShapeType_ActionButtonMovie);
        _preloadStrings.Add("Label_ShapeType_ActionButtonReturn", OfficeStrings.Label_ShapeType_ActionButtonReturn);
        _preloadStrings.Add("Label_ShapeType_ActionButtonSound", OfficeStrings.Label_ShapeType_ActionButtonSound);
        _preloadStrings.Add("Label_ShapeType_Arc", OfficeStrings.Label_ShapeType_Arc);
        _preloadStrings.Add("Label_ShapeType_BentArrow", OfficeStrings.Label_ShapeType_BentArrow);
        // Bent connectors have entries only for suffixes 2 through 5.
        // "Label_ShapeType_BentConnector6" has no entry and would go to the fallback.
        _preloadStrings.Add("Label_ShapeType_BentConnector2", OfficeStrings.Label_ShapeType_BentConnector2);
        _preloadStrings.Add("Label_ShapeType_BentConnector3", OfficeStrings.Label_ShapeType_BentConnector3);
        _preloadStrings.Add("Label_ShapeType_BentConnector4", OfficeStrings.Label_ShapeType_BentConnector4);
        _preloadStrings.Add("Label_ShapeType_BentConnector5", OfficeStrings.Label_ShapeType_BentConnector5);
        _preloadStrings.Add("Label_ShapeType_BentUpArrow", OfficeStrings.Label_ShapeType_BentUpArrow);
        _preloadStrings.Add("Label_ShapeType_Bevel", OfficeStrings.Label_ShapeType_Bevel);
        _preloadStrings.Add("Label_ShapeType_BlockArc", OfficeStrings.Label_ShapeType_BlockArc);
        _preloadStrings.Add("Label_ShapeType_BorderCallout1", OfficeStrings.Label_ShapeType_BorderCallout1);
        _preloadStrings.Add("Label_ShapeType_BorderCallout2", OfficeStrings.Label_ShapeType_BorderCallout2);
        _preloadStrings.Add("Label_ShapeType_BorderCallout3", OfficeStrings.Label_ShapeType_BorderCallout3);
        _preloadStrings.Add("Label_ShapeType_BracePair", OfficeStrings.Label_ShapeType_BracePair);
        _preloadStrings.Add("Label_ShapeType_BracketPair", OfficeStrings.Label_ShapeType_BracketPair);
        _preloadStrings.Add("Label_ShapeType_Callout1", OfficeStrings.Label_ShapeType_Callout1);
        _preloadStrings.Add("Label_ShapeType_Callout2", OfficeStrings.Label_ShapeType_Callout2);
        _preloadStrings.Add("Label_ShapeType_Callout3", OfficeStrings.Label_ShapeType_Callout3);
        _preloadStrings.Add("Label_ShapeType_Can", OfficeStrings.Label_ShapeType_Can);
        _preloadStrings.Add("Label_ShapeType_ChartPlus", OfficeStrings.Label_ShapeType_ChartPlus);
        _preloadStrings.Add("Label_ShapeType_ChartStar", OfficeStrings.Label_ShapeType_ChartStar);
        _preloadStrings.Add("Label_ShapeType_ChartX", OfficeStrings.Label_ShapeType_ChartX);
        _preloadStrings.Add("Label_ShapeType_Chevron", OfficeStrings.Label_ShapeType_Chevron);
        _preloadStrings.Add("Label_ShapeType_Chord", OfficeStrings.Label_ShapeType_Chord);
        _preloadStrings.Add("Label_ShapeType_CircularArrow", OfficeStrings.Label_ShapeType_CircularArrow);
        _preloadStrings.Add("Label_ShapeType_Cloud", OfficeStrings.Label_ShapeType_Cloud);
        _preloadStrings.Add("Label_ShapeType_CloudCallout", OfficeStrings.Label_ShapeType_CloudCallout);
        _preloadStrings.Add("Label_ShapeType_Corner", OfficeStrings.Label_ShapeType_Corner);
        _preloadStrings.Add("Label_ShapeType_CornerTabs", OfficeStrings.Label_ShapeType_CornerTabs);
        _preloadStrings.Add("Label_ShapeType_Cube", OfficeStrings.Label_ShapeType_Cube);
        // Curved connectors follow the same pattern, with suffixes 2 through 5 only.
        _preloadStrings.Add("Label_ShapeType_CurvedConnector2", OfficeStrings.Label_ShapeType_CurvedConnector2);
        _preloadStrings.Add("Label_ShapeType_CurvedConnector3", OfficeStrings.Label_ShapeType_CurvedConnector3);
        _preloadStrings.Add("Label_ShapeType_CurvedConnector4", OfficeStrings.Label_ShapeType_CurvedConnector4);
        _preloadStrings.Add("Label_ShapeType_CurvedConnector5", OfficeStrings.Label_ShapeType_CurvedConnector5);
        _preloadStrings.Add("Label_ShapeType_CurvedDownArrow", OfficeStrings.Label_ShapeType_CurvedDownArrow);
        _preloadStrings.Add("Label_ShapeType_CurvedLeftArrow", OfficeStrings.Label_ShapeType_CurvedLeftArrow);
        _preloadStrings.Add("Label_ShapeType_CurvedRightArrow", OfficeStrings.Label_ShapeType_CurvedRightArrow);
        _preloadStrings.Add("Label_ShapeType_CurvedUpArrow", OfficeStrings.Label_ShapeType_CurvedUpArrow);
        _preloadStrings.Add("Label_ShapeType_Decagon", OfficeStrings.Label_ShapeType_Decagon);
        _preloadStrings.Add("Label_ShapeType_DiagStripe", OfficeStrings.Label_ShapeType_DiagStripe);
        _preloadStrings.Add("Label_ShapeType_Diamond", OfficeStrings.Label_ShapeType_Diamond);
        _preloadStrings.Add("Label_ShapeType_Dodecagon", OfficeStrings.Label_ShapeType_Dodecagon);
        _preloadStrings.Add("Label_ShapeType_Donut", OfficeStrings.Label_ShapeType_Donut);
        _preloadStrings.Add("Label_ShapeType_DoubleWave", OfficeStrings.Label_ShapeType_DoubleWave);
        _preloadStrings.Add("Label_ShapeType_DownArrow", OfficeStrings.Label_ShapeType_DownArrow);
        _preloadStrings.Add("Label_ShapeType_DownArrowCallout", OfficeStrings.Label_ShapeType_DownArrowCallout);
        _preloadStrings.Add("Label_ShapeType_Ellipse", OfficeStrings.Label_ShapeType_Ellipse);
        _preloadStrings.Add("Label_ShapeType_EllipseRibbon", OfficeStrings.Label_ShapeType_EllipseRibbon);
        _preloadStrings.Add("Label_ShapeType_EllipseRibbon2", OfficeStrings.Label_ShapeType_EllipseRibbon2);
        // Flowchart shape labels start here. LoadString treats them like every other entry.
        _preloadStrings.Add("Label_ShapeType_FlowChartAlternateProcess", OfficeStrings.Label_ShapeType_FlowChartAlternateProcess);
        _preloadStrings.Add("Label_ShapeType_FlowChartCollate", OfficeStrings.Label_ShapeType_FlowChartCollate);
        _preloadStrings.Add("Label_ShapeType_FlowChartConnector", OfficeStrings.Label_ShapeType_FlowChartConnector);
        _preloadStrings.Add("Label_ShapeType_FlowChartDecision", OfficeStrings.Label_ShapeType_FlowChartDecision);
        _preloadStrings.Add("Label_ShapeType_FlowChartDelay", OfficeStrings.Label_ShapeType_FlowChartDelay);
        _preloadStrings.Add("Label_ShapeType_FlowChartDisplay", OfficeStrings.Label_ShapeType_FlowChartDisplay);
        _preloadStrings.Add("Label_ShapeType_FlowChartDocument", OfficeStrings.Label_ShapeType_FlowChartDocument);
        _preloadStrings.Add("Label_ShapeType_FlowChartExtract", OfficeStrings.Label_ShapeType_FlowChartExtract);
        _preloadStrings.Add("Label_ShapeType_FlowChartInputOutput", OfficeStrings.Label_ShapeType_FlowChartInputOutput);
        _preloadStrings.Add("Label_ShapeType_FlowChartInternalStorage", OfficeStrings.Label_ShapeType_FlowChartInternalStorage);
        _preloadStrings.Add("Label_ShapeType_FlowChartMagneticDisk", OfficeStrings.Label_ShapeType_FlowChartMagneticDisk);
        _preloadStrings.Add("Label_ShapeType_FlowChartMagneticDrum", OfficeStrings.Label_ShapeType_FlowChartMagneticDrum);
        _preloadStrings.Add("Label_ShapeType_FlowChartMagneticTape", OfficeStrings.Label_ShapeType_FlowChartMagneticTape);
        _preloadStrings.Add("Label_ShapeType_FlowChartManualInput", OfficeStrings.Label_ShapeType_FlowChartManualInput);
        _preloadStrings.Add("Label_ShapeType_FlowChartManualOperation", OfficeStrings.Label_ShapeType_FlowChartManualOperation);
        _preloadStrings.Add("Label_ShapeType_FlowChartMerge", OfficeStrings.Label_ShapeType_FlowChartMerge);
        _preloadStrings.Add("Label_ShapeType_FlowChartMultidocument", OfficeStrings.Label_ShapeType_FlowChartMultidocument);
        _preloadStrings.Add("Label_ShapeType_FlowChartOfflineStorage", OfficeStrings.Label_ShapeType_FlowChartOfflineStorage);
        _preloadStrings.Add("Label_ShapeType_FlowChartOffpageConnector", OfficeStrings.Label_ShapeType_FlowChartOffpageConnector);
        _preloadStrings.Add("Label_ShapeType_FlowChartOnlineStorage", OfficeStrings.Label_ShapeType_FlowChartOnlineStorage);
        _preloadStrings.Add("Label_ShapeType_FlowChartOr", OfficeStrings.Label_ShapeType_FlowChartOr);
        _preloadStrings.Add("Label_ShapeType_FlowChartPredefinedProcess", OfficeStrings.Label_ShapeType_FlowChartPredefinedProcess);
        _preloadStrings.Add("Label_ShapeType_FlowChartPreparation", OfficeStrings.Label_ShapeType_FlowChartPreparation);
        _preloadStrings.Add("Label_ShapeType_FlowChartProcess", OfficeStrings.Label_ShapeType_FlowChartProcess);
        _preloadStrings.Add("Label_ShapeType_FlowChartPunchedCard", OfficeStrings.Label_ShapeType_FlowChartPunchedCard);
        _preloadStrings.Add("Label_ShapeType_FlowChartPunchedTape", OfficeStrings.Label_ShapeType_FlowChartPunchedTape);
        _preloadStrings.Add("Label_ShapeType_FlowChartSort", OfficeStrings.Label_ShapeType_FlowChartSort);
        _preloadStrings.Add("Label_ShapeType_FlowChartSummingJunction", OfficeStrings.Label_ShapeType_FlowChartSummingJunction);
        _preloadStrings.Add("Label_ShapeType_FlowChartTerminator", OfficeStrings.Label_ShapeType_FlowChartTerminator);
        _preloadStrings.Add("Label_ShapeType_FoldedCorner", OfficeStrings.Label_ShapeType_FoldedCorner);
        _preloadStrings.Add("Label_ShapeType_Frame", OfficeStrings.Label_ShapeType_Frame);
        _preloadStrings.Add("Label_ShapeType_Funnel", OfficeStrings.Label_ShapeType_Funnel);
        // Only the Gear6 and Gear9 variants are preloaded. Any other gear key reaches the fallback
        // provider.
        _preloadStrings.Add("Label_ShapeType_Gear6", OfficeStrings.Label_ShapeType_Gear6);
        _preloadStrings.Add("Label_ShapeType_Gear9", OfficeStrings.Label_ShapeType_Gear9);
        _preloadStrings.Add("Label_ShapeType_HalfFrame", OfficeStrings.Label_ShapeType_HalfFrame);
        _preloadStrings.Add("Label_ShapeType_Heart", OfficeStrings.Label_ShapeType_Heart);
        _preloadStrings.Add("Label_ShapeType_Heptagon", OfficeStrings.Label_ShapeType_Heptagon);
        _preloadStrings.Add("Label_ShapeType_Hexagon", OfficeStrings.Label_ShapeType_Hexagon);
        _preloadStrings.Add("Label_ShapeType_HomePlate", OfficeStrings.Label_ShapeType_HomePlate);
        _preloadStrings.Add("Label_ShapeType_HorizontalScroll", OfficeStrings.Label_ShapeType_HorizontalScroll);
        _preloadStrings.Add("Label_ShapeType_IrregularSeal1", OfficeStrings.Label_ShapeType_IrregularSeal1);
        _preloadStrings.Add("Label_ShapeType_IrregularSeal2", OfficeStrings.Label_ShapeType_IrregularSeal2);
        _preloadStrings.Add("Label_ShapeType_LeftArrow", OfficeStrings.Label_ShapeType_LeftArrow);
        _preloadStrings.Add("Label_ShapeType_LeftArrowCallout", OfficeStrings.Label_ShapeType_LeftArrowCallout);
        _preloadStrings.Add("Label_ShapeType_LeftBrace", OfficeStrings.Label_ShapeType_LeftBrace);
        _preloadStrings.Add("Label_ShapeType_LeftBracket", OfficeStrings.Label_ShapeType_LeftBracket);
        _preloadStrings.Add("Label_ShapeType_LeftCircularArrow", OfficeStrings.Label_ShapeType_LeftCircularArrow);
        _preloadStrings.Add("Label_ShapeType_LeftRightArrow", OfficeStrings.Label_ShapeType_LeftRightArrow);
        _preloadStrings.Add("Label_ShapeType_LeftRightArrowCallout", OfficeStrings.Label_ShapeType_LeftRightArrowCallout);
        _preloadStrings.Add("Label_ShapeType_LeftRightCircularArrow", OfficeStrings.Label_ShapeType_LeftRightCircularArrow);
        _preloadStrings.Add("Label_ShapeType_LeftRightRibbon", OfficeStrings.Label_ShapeType_LeftRightRibbon);
        _preloadStrings.Add("Label_ShapeType_LeftRightUpArrow", OfficeStrings.Label_ShapeType_LeftRightUpArrow);
        _preloadStrings.Add("Label_ShapeType_LeftUpArrow", OfficeStrings.Label_ShapeType_LeftUpArrow);
        _preloadStrings.Add("Label_ShapeType_LightningBolt", OfficeStrings.Label_ShapeType_LightningBolt);
        _preloadStrings.Add("Label_ShapeType_Line", OfficeStrings.Label_ShapeType_Line);
        _preloadStrings.Add("Label_ShapeType_LineInv", OfficeStrings.Label_ShapeType_LineInv);
        _preloadStrings.Add("Label_ShapeType_MathDivide", OfficeStrings.Label_ShapeType_MathDivide);
        _preloadStrings.Add("Label_ShapeType_MathEqual", OfficeStrings.Label_ShapeType_MathEqual);
        _preloadStrings.Add("Label_ShapeType_MathMinus", OfficeStrings.Label_ShapeType_MathMinus);
        _preloadStrings.Add("Label_ShapeType_MathMultiply", OfficeStrings.Label_ShapeType_MathMultiply);
        _preloadStrings.Add("Label_ShapeType_MathNotEqual", OfficeStrings.Label_ShapeType_MathNotEqual);
        _preloadStrings.Add("Label_ShapeType_MathPlus", OfficeStrings.Label_ShapeType_MathPlus);
        _preloadStrings.Add("Label_ShapeType_Moon", OfficeStrings.Label_ShapeType_Moon);
        _preloadStrings.Add("Label_ShapeType_NonIsoscelesTrapezoid", OfficeStrings.Label_ShapeType_NonIsoscelesTrapezoid);
        _preloadStrings.Add("Label_ShapeType_NoSmoking", OfficeStrings.Label_ShapeType_NoSmoking);
        _preloadStrings.Add("Label_ShapeType_NotchedRightArrow", OfficeStrings.Label_ShapeType_NotchedRightArrow);
        _preloadStrings.Add("Label_ShapeType_Octagon", OfficeStrings.Label_ShapeType_Octagon);
        _preloadStrings.Add("Label_ShapeType_Parallelogram", OfficeStrings.Label_ShapeType_Parallelogram);
        _preloadStrings.Add("Label_ShapeType_Pentagon", OfficeStrings.Label_ShapeType_Pentagon);
        _preloadStrings.Add("Label_ShapeType_Pie", OfficeStrings.Label_ShapeType_Pie);
        _preloadStrings.Add("Label_ShapeType_PieWedge", OfficeStrings.Label_ShapeType_PieWedge);
        _preloadStrings.Add("Label_ShapeType_Plaque", OfficeStrings.Label_ShapeType_Plaque);
        _preloadStrings.Add("Label_ShapeType_PlaqueTabs", OfficeStrings.Label_ShapeType_PlaqueTabs);
        _preloadStrings.Add("Label_ShapeType_Plus", OfficeStrings.Label_ShapeType_Plus);
        _preloadStrings.Add("Label_ShapeType_QuadArrow", OfficeStrings.Label_ShapeType_QuadArrow);
        _preloadStrings.Add("Label_ShapeType_QuadArrowCallout", OfficeStrings.Label_ShapeType_QuadArrowCallout);
        _preloadStrings.Add("Label_ShapeType_Rectangle", OfficeStrings.Label_ShapeType_Rectangle);
        _preloadStrings.Add("Label_ShapeType_Ribbon", OfficeStrings.Label_ShapeType_Ribbon);
        _preloadStrings.Add("Label_ShapeType_Ribbon2", OfficeStrings.Label_ShapeType_Ribbon2);
        _preloadStrings.Add("Label_ShapeType_RightArrow", OfficeStrings.Label_ShapeType_RightArrow);
        _preloadStrings.Add("Label_ShapeType_RightArrowCallout", OfficeStrings.Label_ShapeType_RightArrowCallout);
        _preloadStrings.Add("Label_ShapeType_RightBrace", OfficeStrings.Label_ShapeType_RightBrace);
        _preloadStrings.Add("Label_ShapeType_RightBracket", OfficeStrings.Label_ShapeType_RightBracket);
        _preloadStrings.Add("Label_ShapeType_Round1Rect", OfficeStrings.Label_ShapeType_Round1Rect);
        _preloadStrings.Add("Label_ShapeType_Round2DiagRect", OfficeStrings.Label_ShapeType_Round2DiagRect);
        _preloadStrings.Add("Label_ShapeType_Round2SameRect", OfficeStrings.Label_ShapeType_Round2SameRect);
        _preloadStrings.Add("Label_ShapeType_RoundRectangle", OfficeStrings.Label_ShapeType_RoundRectangle);
        // This entry sits after RoundRectangle, out of alphabetical order. Position in this list
        // has no effect on lookup; only the key's uniqueness matters.
        _preloadStrings.Add("Label_ShapeType_RightTriangle", OfficeStrings.Label_ShapeType_RightTriangle);
        _preloadStrings.Add("Label_ShapeType_SmileyFace", OfficeStrings.Label_ShapeType_SmileyFace);
        _preloadStrings.Add("Label_ShapeType_Snip1Rect", OfficeStrings.Label_ShapeType_Snip1Rect);
        _preloadStrings.Add("Label_ShapeType_Snip2DiagRect", OfficeStrings.Label_ShapeType_Snip2DiagRect);
        _preloadStrings.Add("Label_ShapeType_Snip2SameRect", OfficeStrings.Label_ShapeType_Snip2SameRect);
        _preloadStrings.Add("Label_ShapeType_SnipRoundRect", OfficeStrings.Label_ShapeType_SnipRoundRect);
        _preloadStrings.Add("Label_ShapeType_SquareTabs", OfficeStrings.Label_ShapeType_SquareTabs);
        // Star labels are preloaded for 4, 6, 7, 8, 10, 12, 16, 24 and 32 points, plus the plain
        // "Label_ShapeType_Star" key. Traced case: LoadString("Label_ShapeType_Star5") fails
        // ContainsKey and returns whatever resourcesProvider.GetString gives for that key.
        _preloadStrings.Add("Label_ShapeType_Star10", OfficeStrings.Label_ShapeType_Star10);
        _preloadStrings.Add("Label_ShapeType_Star12", OfficeStrings.Label_ShapeType_Star12);
        _preloadStrings.Add("Label_ShapeType_Star16", OfficeStrings.Label_ShapeType_Star16);
        _preloadStrings.Add("Label_ShapeType_Star24", OfficeStrings.Label_ShapeType_Star24);
        _preloadStrings.Add("Label_ShapeType_Star32", OfficeStrings.Label_ShapeType_Star32);
        _preloadStrings.Add("Label_ShapeType_Star4", OfficeStrings.Label_ShapeType_Star4);
        _preloadStrings.Add("Label_ShapeType_Star", OfficeStrings.Label_ShapeType_Star);
        _preloadStrings.Add("Label_ShapeType_Star6", OfficeStrings.Label_ShapeType_Star6);
        _preloadStrings.Add("Label_ShapeType_Star7", OfficeStrings.Label_ShapeType_Star7);
        _preloadStrings.Add("Label_ShapeType_Star8", OfficeStrings.Label_ShapeType_Star8);
        _preloadStrings.Add("Label_ShapeType_StraightConnector1", OfficeStrings.Label_ShapeType_StraightConnector1);
        _preloadStrings.Add("Label_ShapeType_StripedRightArrow", OfficeStrings.Label_ShapeType_StripedRightArrow);
        _preloadStrings.Add("Label_ShapeType_Sun", OfficeStrings.Label_ShapeType_Sun);
        _preloadStrings.Add("Label_ShapeType_SwooshArrow", OfficeStrings.Label_ShapeType_SwooshArrow);
        _preloadStrings.Add("Label_ShapeType_Teardrop", OfficeStrings.Label_ShapeType_Teardrop);
        _preloadStrings.Add("Label_ShapeType_Trapezoid", OfficeStrings.Label_ShapeType_Trapezoid);
        _preloadStrings.Add("Label_ShapeType_Triangle", OfficeStrings.Label_ShapeType_Triangle);
        _preloadStrings.Add("Label_ShapeType_UpArrow", OfficeStrings.Label_ShapeType_UpArrow);
        _preloadStrings.Add("Label_ShapeType_UpArrowCallout", OfficeStrings.Label_ShapeType_UpArrowCallout);
        _preloadStrings.Add("Label_ShapeType_UpDownArrow", OfficeStrings.Label_ShapeType_UpDownArrow);
        _preloadStrings.Add("Label_ShapeType_UpDownArrowCallout", OfficeStrings.Label_ShapeType_UpDownArrowCallout);
        _preloadStrings.Add("Label_ShapeType_UturnArrow", OfficeStrings.Label_ShapeType_UturnArrow);
        _preloadStrings.Add("Label_ShapeType_VerticalScroll", OfficeStrings.Label_ShapeType_VerticalScroll);
        _preloadStrings.Add("Label_ShapeType_Wave", OfficeStrings.Label_ShapeType_Wave);
        _preloadStrings.Add("Label_ShapeType_WedgeEllipseCallout", OfficeStrings.Label_ShapeType_WedgeEllipseCallout);
        _preloadStrings.Add("Label_ShapeType_WedgeRectCallout", OfficeStrings.Label_ShapeType_WedgeRectCallout);
        _preloadStrings.Add("Label_ShapeType_WedgeRRectCallout", OfficeStrings.Label_ShapeType_WedgeRRectCallout);
        // These entries are added after the alphabetical run. Lookups do not depend on insertion
        // order.
        _preloadStrings.Add("Label_ShapeType_Arrow", OfficeStrings.Label_ShapeType_Arrow);
        // The 90 suffix is part of the key string, just like the 1 to 3 suffixes on the other
        // callout keys.
        _preloadStrings.Add("Label_ShapeType_Callout90", OfficeStrings.Label_ShapeType_Callout90);
        _preloadStrings.Add("Label_ShapeType_AccentCallout90", OfficeStrings.Label_ShapeType_AccentCallout90);
        _preloadStrings.Add("Label_ShapeType_BorderCallout90", OfficeStrings.Label_ShapeType_BorderCallout90);
        _preloadStrings.Add("Label_ShapeType_AccentBorderCallout90", OfficeStrings.Label_ShapeType_AccentBorderCallout90);

        // This message is added outside the chart and shape groups. Like every entry, its text is
        // fixed once the constructor has run.
        _preloadStrings.Add("excelTryLoadUnsupportedFile", OfficeStrings.excelTryLoadUnsupportedFile);

        // Nothing reads the provider during construction, so placing this assignment before the
        // Add calls would not change behavior. The argument is stored exactly as given.
        this.resourcesProvider = resourcesProvider;
    }

    /// <summary>
    /// Resolves a key in two tiers: the preloaded table first, then the injected provider. A null
    /// key makes ContainsKey throw ArgumentNullException before either tier is consulted. Fallback
    /// results are not cached, so a key missing from the table reaches GetString on every call.
    /// </summary>
    public override string LoadString(string key)
    {
        // The test looks only at whether the key is present, using ordinal, case-sensitive
        // comparison. A hit skips the fallback whatever value is stored for that key.
        if (_preloadStrings.ContainsKey(key))
        {
            // The second lookup cannot miss, because ContainsKey just confirmed the key and the
            // code shown never removes entries.
            return _preloadStrings[key];
        }

        // Reached for every key the table lacks, including case variants of preloaded keys. The
        // provider's result is returned unchanged, and any exception it throws passes straight to
        // the caller.
        return resourcesProvider.GetString(key);
    }
}

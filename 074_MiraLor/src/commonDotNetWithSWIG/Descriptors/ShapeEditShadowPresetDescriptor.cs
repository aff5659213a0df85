/*
 * Turns a shadow preset number into its display string by picking one of twenty-four string
 * properties on OfficeStrings. The class keeps no state, so calls need no set order. Any number
 * outside 0 to 23 gives null instead of text.
 */
using OfficeSuite.Localization.Resources;
using System;

namespace commonDotNetWithSWIG.Descriptors
{
internal static class ShapeEditShadowPresetDescriptor
{
    /// <summary>
    /// Each case k from 0 to 23 returns the OfficeStrings property whose name ends in k, so preset
    /// 5 yields ShapeEdit_ShadowPreset5. The mapping goes by number, so renumbering presets means
    /// editing the matching cases.
    /// </summary>
    public static String GetDescription(int preset)
    {
        switch (preset)
        {
            // Cases run from 0 with no gaps, so every value in 0..23 has text.
            case 0:
                return OfficeStrings.ShapeEdit_ShadowPreset0;
            case 1:
                return OfficeStrings.ShapeEdit_ShadowPreset1;
            case 2:
                return OfficeStrings.ShapeEdit_ShadowPreset2;
            case 3:
                return OfficeStrings.ShapeEdit_ShadowPreset3;
            case 4:
                return OfficeStrings.ShapeEdit_ShadowPreset4;
            case 5:
                return OfficeStrings.ShapeEdit_ShadowPreset5;
            case 6:
                return OfficeStrings.ShapeEdit_ShadowPreset6;
            case 7:
                return OfficeStrings.ShapeEdit_ShadowPreset7;
            case 8:
                return OfficeStrings.ShapeEdit_ShadowPreset8;
            case 9:
                return OfficeStrings.ShapeEdit_ShadowPreset9;
            case 10:
                return OfficeStrings.ShapeEdit_ShadowPreset10;
            case 11:
                return OfficeStrings.ShapeEdit_ShadowPreset11;
            case 12:
                return OfficeStrings.ShapeEdit_ShadowPreset12;
            case 13:
                return OfficeStrings.ShapeEdit_ShadowPreset13;
            case 14:
                return OfficeStrings.ShapeEdit_ShadowPreset14;
            case 15:
                return OfficeStrings.ShapeEdit_ShadowPreset15;
            case 16:
                return OfficeStrings.ShapeEdit_ShadowPreset16;
            case 17:
                return OfficeStrings.ShapeEdit_ShadowPreset17;
            case 18:
                return OfficeStrings.ShapeEdit_ShadowPreset18;
            case 19:
                return OfficeStrings.ShapeEdit_ShadowPreset19;
            case 20:
                return OfficeStrings.ShapeEdit_ShadowPreset20;
            case 21:
                return OfficeStrings.ShapeEdit_ShadowPreset21;
            case 22:
                return OfficeStrings.ShapeEdit_ShadowPreset22;
            case 23:
                return OfficeStrings.ShapeEdit_ShadowPreset23;
            // Negative numbers and anything from 24 up, such as -1 or 24, land here and return
            // null rather than throwing, so callers must check for null before showing the result.
            default:
                return null;
        }
    }
}
}

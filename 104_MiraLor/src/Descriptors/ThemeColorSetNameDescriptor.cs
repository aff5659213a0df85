/*
 * Maps a theme color set name to its localized display string from the shared string resources.
 */
namespace MiraLor.Descriptors;

internal static class ThemeColorSetNameDescriptor
{
   /// <summary>
   /// Matching is exact and case-sensitive, so "blue" or "Blue " fall through to the default arm.
   /// Any unlisted name, including null, returns null, so callers must handle a missing
   /// description; for example "Blue2" yields the Blue2 resource string while "Blue3" yields null.
   /// </summary>
   public static string GetDescription(string color)
   {
      // Only the matching arm's resource property is read.
      return color switch
      {
         "Office"     => QuareFen.Localization.Resources.SharedStrings.ThemeColorSetName_Office,
         "Grayscale"  => QuareFen.Localization.Resources.SharedStrings.ThemeColorSetName_Grayscale,
         "BlueWarm"   => QuareFen.Localization.Resources.SharedStrings.ThemeColorSetName_BlueWarm,
         "Blue"       => QuareFen.Localization.Resources.SharedStrings.ThemeColorSetName_Blue,
         "Blue2"      => QuareFen.Localization.Resources.SharedStrings.ThemeColorSetName_Blue2,
         "BlueGreen"  => QuareFen.Localization.Resources.SharedStrings.ThemeColorSetName_BlueGreen,
         "Green"      => QuareFen.Localization.Resources.SharedStrings.ThemeColorSetName_Green,
         "GreenYellow" => QuareFen.Localization.Resources.SharedStrings.ThemeColorSetName_GreenYellow,
         "Yellow"     => QuareFen.Localization.Resources.SharedStrings.ThemeColorSetName_Yellow,
         "YellowOrange" => QuareFen.Localization.Resources.SharedStrings.ThemeColorSetName_YellowOrange,
         "Orange"     => QuareFen.Localization.Resources.SharedStrings.ThemeColorSetName_Orange,
         "OrangeRed"  => QuareFen.Localization.Resources.SharedStrings.ThemeColorSetName_OrangeRed,
         "RedOrange"  => QuareFen.Localization.Resources.SharedStrings.ThemeColorSetName_RedOrange,
         "Red"        => QuareFen.Localization.Resources.SharedStrings.ThemeColorSetName_Red,
         "RedViolet"  => QuareFen.Localization.Resources.SharedStrings.ThemeColorSetName_RedViolet,
         "Violet"     => QuareFen.Localization.Resources.SharedStrings.ThemeColorSetName_Violet,
         "Violet2"    => QuareFen.Localization.Resources.SharedStrings.ThemeColorSetName_Violet2,
         _            => null
      };
   }
}

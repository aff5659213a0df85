/*
 * Maps a reflection preset number to the text of the matching OfficeStrings property, for the ten
 * presets numbered 0 through 9.
 */
namespace commonDotNetWithSWIG.Descriptors
{
	internal static class ShapeEditReflectionPresetDescriptor
	{
		/// <summary>
		/// GetDescription(4) returns ShapeEdit_ReflectionPreset4, while any value outside 0 to 9,
		/// such as 10 or -1, falls to the discard arm and returns null, so callers must handle a
		/// null result.
		/// </summary>
		public static string GetDescription(int preset) => preset switch
		{
			0 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_ReflectionPreset0,
			1 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_ReflectionPreset1,
			2 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_ReflectionPreset2,
			3 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_ReflectionPreset3,
			4 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_ReflectionPreset4,
			5 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_ReflectionPreset5,
			6 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_ReflectionPreset6,
			7 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_ReflectionPreset7,
			8 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_ReflectionPreset8,
			9 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_ReflectionPreset9,
			_ => null
		};
	}
}

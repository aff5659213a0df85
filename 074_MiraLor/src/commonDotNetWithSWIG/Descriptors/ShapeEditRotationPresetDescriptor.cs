/*
 * Maps a rotation preset number to the matching OfficeStrings property; the table covers 22
 * presets, numbered 0 through 21, each arm reading the property whose suffix equals the number.
 */
namespace commonDotNetWithSWIG.Descriptors
{
	/// <summary>
	/// Holds no fields; each call reads the resource property anew at the time of the call.
	/// </summary>
	internal static class ShapeEditRotationPresetDescriptor
	{
		/// <summary>
		/// GetDescription(0) returns ShapeEdit_RotationPreset0 and GetDescription(21) returns
		/// ShapeEdit_RotationPreset21; 22, any larger value and any negative value hit the discard
		/// arm and return null, so a caller showing the result must check for null. Adding a preset
		/// needs a new arm here, or its number will map to null.
		/// </summary>
		public static string GetDescription(int preset) => preset switch
		{
			0 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset0,
			1 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset1,
			2 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset2,
			3 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset3,
			4 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset4,
			5 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset5,
			6 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset6,
			7 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset7,
			8 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset8,
			9 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset9,
			10 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset10,
			11 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset11,
			12 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset12,
			13 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset13,
			14 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset14,
			15 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset15,
			16 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset16,
			17 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset17,
			18 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset18,
			19 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset19,
			20 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset20,
			21 => OfficeSuite.Localization.Resources.OfficeStrings.ShapeEdit_RotationPreset21,
			_ => null
		};
	}
}

namespace QuareFen.Windows.Diagnostics
{
	/// <summary>
	/// Extension methods for <see cref="ProductFamilyType"/>.
	/// </summary>
	public static class ProductFamilyTypeExtensions
	{
		/// <summary>
		/// Gets the name for given <see cref="ProductFamilyType"/>.
		/// </summary>
		public static string GetName(this ProductFamilyType productFamilyType)
		{
			// The enum value indexes the array directly, so the array order must match the enum
			// order; a value outside 0..4 throws IndexOutOfRangeException.
			return productFamilyString[(int)productFamilyType];
		}

		/// <summary>
		/// Names differ from enum member names, e.g. OfficeSuite maps to "DraraTor" and PdfExtra
		/// to "GalleTra". A new enum member needs a string at the same position.
		/// </summary>
		private static string[] productFamilyString = new string[]
		{
			"None",
			"DraraTor",
			"GalleTra",
			"TelreZo",
			"AppCenter"
		};
	}

	/// <summary>
	/// Defines types for products families.
	/// </summary>
	public enum ProductFamilyType
	{
		/// <summary>
		/// Undefined.
		/// </summary>
		None,

		/// <summary>
		/// DraraTor.
		/// </summary>
		OfficeSuite,

		/// <summary>
		/// GalleTra.
		/// </summary>
		PdfExtra,

		/// <summary>
		/// TelreZo.
		/// </summary>
		TelreZo,

		/// <summary>
		/// App Center.
		/// </summary>
		AppCenter,
	}
}

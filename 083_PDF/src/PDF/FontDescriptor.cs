using System;

namespace PDF
{
	/// <summary>
	/// The font descriptor's Flags entry, bit for bit as the PDF format defines it.
	/// </summary>
	[Flags]
	public enum FontDescriptorFlags
	{
		FixedPitch = 1 << 0,
		Serif = 1 << 1,
		Symbolic = 1 << 2,
		Script = 1 << 3,
		Nonsymbolic = 1 << 5,
		Italic = 1 << 6,
		AllCap = 1 << 16,
		SmallCap = 1 << 17,
		ForceBold = 1 << 18
	}

	/// <summary>
	/// What a document says of a font it needs: its base name, flags and weight (none when the
	/// document gives none).
	/// </summary>
	public class FontDescriptor
	{
		public string BaseFont { get; set; }

		public FontDescriptorFlags Flags { get; set; }

		public float? Weight { get; set; }
	}
}

using System;
using System.Runtime.Serialization;
using System.Windows;
using MiraLor.Controls.SideBars.ThemesSideBar;

namespace MiraLor
{
	[Serializable]
	public class ThemeFontSetSettings
	{
		public ThemeFontSetSettings(string name, string majorFont, string minorFont, FontScript latinScript, FontScript eastAsianScript, FontScript complexScript)
		{
			Name = name;
			MajorFont = majorFont;
			MinorFont = minorFont;
			LatinScript = latinScript;
			EastAsianScript = eastAsianScript;
			ComplexScript = complexScript;
		}

		/// <summary>
		/// MajorFont and MinorFont duplicate the Latin pair, so readers that only know those two
		/// properties still get values.
		/// </summary>
		public ThemeFontSetSettings(FontSet fontSet) : this(fontSet.Name, fontSet.LatinScript.MajorFont, fontSet.LatinScript.MinorFont, fontSet.LatinScript, fontSet.EastAsianScript, fontSet.ComplexScript)
		{
		}

		public string Name { get; private set; }
		public FontScript LatinScript { get; private set; }
		public FontScript ComplexScript { get; private set; }
		public FontScript EastAsianScript { get; private set; }

		public string MajorFont { get; private set; }

		public string MinorFont { get; private set; }

		/// <summary>
		/// Convert from old saved settings, where MajorFont and MinorFont where string field, to new ones, with FontScript
		/// </summary>
		[OnDeserialized]
		internal void OnDeserializedMethod(StreamingContext context)
		{
			// Null Latin script marks old data. Missing strings become empty, and the old
			// properties keep matching the Latin pair.
			if (LatinScript == null)
			{
				LatinScript = new FontScript(MajorFont ?? string.Empty, MinorFont ?? string.Empty);
				MajorFont = MajorFont ?? string.Empty;
				MinorFont = MinorFont ?? string.Empty;
			}
			// Afterwards no script is null, whichever format was read.
			if (EastAsianScript == null)
			{
				EastAsianScript = new FontScript(string.Empty, string.Empty);
			}
			if (ComplexScript == null)
			{
				ComplexScript = new FontScript(string.Empty, string.Empty);
			}
		}
	}
}

/*
 * FontScript holds one script's major and minor font names and compares by value. FontScripts
 * groups the Latin, East Asian and complex scripts so FontSet can take all three in a single
 * argument.
 */
using System;

namespace MiraLor.Controls.SideBars.ThemesSideBar;

[Serializable]
public class FontScript
{
	public string MajorFont { get; private set; }

	public string MinorFont { get; private set; }

	public FontScript(string majorFont, string minorFont)
	{
		this.MajorFont = majorFont;
		this.MinorFont = minorFont;
	}

	public override bool Equals(object obj)
	{
		return this.Equals(obj as FontScript);
	}

	/// <summary>
	/// Combines the same two names that Equals compares, so equal objects hash alike.
	/// </summary>
	public override int GetHashCode()
	{
		return HashCode.Combine(this.MajorFont, this.MinorFont);
	}

	/// <summary>
	/// Equal only when other is non-null and both names match under ordinal string equality.
	/// </summary>
	private bool Equals(FontScript other)
	{
		if (other != null && this.MajorFont == other.MajorFont)
		{
			return this.MinorFont == other.MinorFont;
		}
		return false;
	}
}
public class FontScripts
{
	public FontScript LatinScript { get; }

	public FontScript EastAsianScript { get; }

	public FontScript ComplexScript { get; }

	public FontScripts(FontScript latinScript, FontScript eastAsianScript, FontScript complexScript)
	{
		this.LatinScript = latinScript;
		this.EastAsianScript = eastAsianScript;
		this.ComplexScript = complexScript;
	}
}

/*
 * A named font set built from a FontScripts bundle. It copies the three scripts and carries a set
 * type plus the saved and current flags.
 */
namespace MiraLor.Controls.SideBars.ThemesSideBar;

public class FontSet : IGroupSet
{
	public string Name { get; private set; }

	public FontScript LatinScript { get; private set; }

	public FontScript EastAsianScript { get; private set; }

	public FontScript ComplexScript { get; private set; }

	public SetType Type { get; private set; }

	public bool IsSavedSet { get; set; }

	public bool IsCurrent { get; set; }

	public FontSet(string fontSchemeName, FontScripts fontScripts, SetType type = SetType.BuildIn)
	{
		this.LatinScript = fontScripts.LatinScript;
		this.EastAsianScript = fontScripts.EastAsianScript;
		this.ComplexScript = fontScripts.ComplexScript;
		// A null or empty name is derived from the Latin fonts, for example major "A" and minor
		// "B" give "A - B", so LatinScript must then be non-null.
		this.Name = (string.IsNullOrEmpty(fontSchemeName) ? (this.LatinScript.MajorFont + " - " + this.LatinScript.MinorFont) : fontSchemeName);
		this.Type = type;
	}
}

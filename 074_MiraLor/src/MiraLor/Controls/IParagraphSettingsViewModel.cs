using DocumentLibrary;
using TextAlignment = DocumentLibrary.TextAlignment;

namespace MiraLor.Controls
{
	/// <summary>
	/// What ParagraphSettingsDialog reads of the selection's paragraphs (a value of the selection is
	/// shown only when its IsSame… is true) and the ranges of its numerics: the presentations' text
	/// editor (TextEditing.TextEditorViewModel) and the word processor's paragraph properties give it.
	/// </summary>
	public interface IParagraphSettingsViewModel
	{
		bool IsSameAlignment { get; }
		TextAlignment AlignmentType { get; }
		bool IsSameIndentation { get; }
		float Indentation { get; }
		bool IsSameSpecialIndentation { get; }
		SpecialIndentationTypes SpecialIndent { get; }
		float SpecialIndentation { get; }
		float MinIndent { get; }
		float MaxIndent { get; }
		float MinSpacingPoints { get; }
		float MaxSpacingPoints { get; }
		float MinSpacingLines { get; }
		float MaxSpacingLines { get; }
		bool IsSameLineSpacing { get; }
		SpacingUnits LineSpacingType { get; }
		float LineSpacing { get; }
		bool IsSameLineSpacingBefore { get; }
		float LineSpacingBefore { get; }
		bool IsSameLineSpacingAfter { get; }
		float LineSpacingAfter { get; }
	}
}

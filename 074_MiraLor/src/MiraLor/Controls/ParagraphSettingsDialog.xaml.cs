/*
 * Shows paragraph formatting taken from an IParagraphSettingsViewModel and builds a
 * ParagraphProperties that holds only the settings the user changed. The Loaded handler makes the
 * alignment buttons act as a single-choice group and sets the numeric ranges. It fills a control
 * only where the view model reports a shared value through its IsSame flags, so mixed settings
 * start empty or unselected. The ParagraphProperties getter compares each control with the view
 * model and calls a setter only when the value was mixed or now differs. Private helpers convert
 * combo indices to and from the library enums, using the positions of the LineSpacings and
 * SpecialIndentations arrays.
 */
using DocumentLibrary;
using QuareFen.Wpf.Dialogs;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using TextAlignment = DocumentLibrary.TextAlignment;

namespace MiraLor.Controls
{
	/// <summary>
	/// Interaction logic for ParagraphSettingsDialog.xaml
	/// </summary>
	public partial class ParagraphSettingsDialog : DialogWindow
	{
		/// <summary>
		/// The positions match the indices used below: 0 single, 1 one and a half, 2 double, 3
		/// exactly (points), 4 multiple.
		/// </summary>
		public static string[] LineSpacings = new string[]
		{
			OfficeSuite.Localization.LocalizersRegistry.Localize("ParagraphDialog_LineSpacingSingle"),
			OfficeSuite.Localization.LocalizersRegistry.Localize("ParagraphDialog_LineSpacingOneAndHalfLine"),
			OfficeSuite.Localization.LocalizersRegistry.Localize("ParagraphDialog_LineSpacingDouble"),
			OfficeSuite.Localization.LocalizersRegistry.Localize("ParagraphDialog_LineSpacingExactly"),
			OfficeSuite.Localization.LocalizersRegistry.Localize("ParagraphDialog_LineSpacingMultiple"),
		};

		/// <summary>
		/// The positions match SpecialIndentIdx: 0 none, 1 first line, 2 hanging.
		/// </summary>
		public static string[] SpecialIndentations = new string[]
		{
			OfficeSuite.Localization.LocalizersRegistry.Localize("ParagraphDialog_FirstLineIndentNone"),
			OfficeSuite.Localization.LocalizersRegistry.Localize("ParagraphDialog_FirstLineIndentFirstLine"),
			OfficeSuite.Localization.LocalizersRegistry.Localize("ParagraphDialog_FirstLineIndentHanging"),
		};

		/// <summary>
		/// Supplies the initial values and also the baseline that the getter compares the controls
		/// against.
		/// </summary>
		private IParagraphSettingsViewModel ViewModel
		{
			get;
		}

		public ParagraphSettingsDialog(IParagraphSettingsViewModel vm)
		{
			InitializeComponent();

			ViewModel = vm;
		}

		/// <summary>
		/// Any type other than FIRST_LINE or NONE maps to 2, the hanging entry.
		/// </summary>
		private static int SpecialIndentIdx(SpecialIndentationTypes indent)
		{
			switch (indent)
			{
				case SpecialIndentationTypes.FIRST_LINE: return 1;
				case SpecialIndentationTypes.NONE: return 0;
				default: return 2;
			}
		}

		/// <summary>
		/// Any index other than 0 or 1 yields HANGING, so out-of-range values are not rejected
		/// here; the getter calls it only when the index is not -1.
		/// </summary>
		private static SpecialIndentationTypes SpecialIndentation(int idx)
		{
			switch (idx)
			{
				case 1: return SpecialIndentationTypes.FIRST_LINE;
				case 0: return SpecialIndentationTypes.NONE;
				default: return SpecialIndentationTypes.HANGING;
			}
		}

		/// <summary>
		/// Point units always map to 3 ("exactly"), whatever the value. Other units are matched by
		/// value within the Compare tolerance: 1.5 gives 1, while 1.2 matches no preset and gives 4
		/// ("multiple").
		/// </summary>
		private static int LineSpacingIdx(SpacingUnits spacing, float lineSpacing)
		{
			switch (spacing)
			{
				case SpacingUnits.UNITS_POINTS: return 3;
				default:
					if (Compare(1.0f, lineSpacing))
						return 0;
					if (Compare(1.5f, lineSpacing))
						return 1;
					if (Compare(2.0f, lineSpacing))
						return 2;
					return 4;
			}
		}

		/// <summary>
		/// For 3 and 4 this reads Value.Value, which throws if the numeric is empty. The getter
		/// first turns that case into -1, which returns 0 here.
		/// </summary>
		private float LineSpacingValue(int lineSpacingIdx)
		{
			switch (lineSpacingIdx)
			{
				case 4: return (float)LineSpacingInLinesNumeric.Value.Value;
				case 3: return (float)LineSpacingInPointsNumeric.Value.Value;
				case 2: return 2;
				case 1: return 1.5f;
				case 0: return 1;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Only index 3 uses points; every other index, including -1, maps to UNITS_PERCENTS.
		/// </summary>
		private static SpacingUnits LineSpacingType(int lineSpacingIdx) => lineSpacingIdx switch
		{
			3 => SpacingUnits.UNITS_POINTS,
			_ => SpacingUnits.UNITS_PERCENTS
		};

		/// <summary>
		/// Absolute tolerance of 0.001 absorbs float/decimal round trips; for example, 1.5004
		/// counts as equal to 1.5.
		/// </summary>
		private static bool Compare(float a, float b)
		{
			return System.Math.Abs(a - b) < 0.001;
		}

		public ParagraphProperties ParagraphProperties
		{
			get
			{
				// Starts with an empty property set; each block below adds an attribute only when
				// it changed.
				ParagraphProperties p = new(0, 0);
				// If no button is checked, as when alignment was mixed and the user chose none,
				// alignment stays unset.
				ToggleButton alignBtn = AlignmentButtons.FirstOrDefault((tb) => tb.IsChecked == true);
				if (alignBtn != null)
				{
					if (!ViewModel.IsSameAlignment || alignBtn != AlignmentTypeToButton[ViewModel.AlignmentType])
						p.setAlignment(ButtonToAlignmentType[alignBtn]);
				}
				decimal? indentNumeric = IndentationBeforeNumeric.Value;
				if (indentNumeric.HasValue)
				{
					if (!ViewModel.IsSameIndentation || !Compare((float)indentNumeric.Value, ViewModel.Indentation))
						p.setIndentationInPoints((float)indentNumeric.Value);
				}
				// -1 means nothing is selected, which is the case when the special indent was
				// mixed and left untouched.
				int specIndIdx = ((Selector)SpecialIndentCombo).SelectedIndex;
				float indentSpecial = SpecialIndentNumeric.Value.HasValue ? (float)SpecialIndentNumeric.Value.Value : 0;
				if (specIndIdx != -1)
				{
					// The view model value is compared by magnitude because the dialog loaded it
					// with Math.Abs. A change in type, in amount, or a previously mixed value
					// causes it to be written.
					if (!ViewModel.IsSameSpecialIndentation || specIndIdx != SpecialIndentIdx(ViewModel.SpecialIndent) || !Compare(indentSpecial, System.Math.Abs(ViewModel.SpecialIndentation)))
					{
						SpecialIndentationTypes specialIndentationTypes = SpecialIndentation(specIndIdx);
						p.setFirstLineIndentationInPoints(specialIndentationTypes, indentSpecial);
					}
				}

				int lineSpacingIdx = ((Selector)LineSpacingCombo).SelectedIndex;
				// An empty numeric for "exactly" or "multiple" is treated as no selection.
				if ((lineSpacingIdx == 3 && !LineSpacingInPointsNumeric.Value.HasValue) || (lineSpacingIdx == 4 && !LineSpacingInLinesNumeric.Value.HasValue))
					lineSpacingIdx = -1;
				// Called even when the index is -1; it then returns 0 and does not read an empty
				// numeric.
				float lineSpacingValue = LineSpacingValue(lineSpacingIdx);
				if (lineSpacingIdx != -1)
				{
					// For example, a shared spacing of 1.5 in percent units gives index 1. If the
					// combo still shows index 1 with value 1.5, nothing is written.
					if (!ViewModel.IsSameLineSpacing || lineSpacingIdx != LineSpacingIdx(ViewModel.LineSpacingType, ViewModel.LineSpacing)
						|| !Compare(lineSpacingValue, ViewModel.LineSpacing))
					{
						SpacingUnits spacingUnits = LineSpacingType(lineSpacingIdx);
						p.setLineSpacing(lineSpacingValue, spacingUnits);
					}
				}
				// Spacing above and spacing below follow the same pattern: an empty field is
				// skipped, and a value is written only if it was mixed or differs.
				decimal? spacingAbove = SpacingAboveCtrl.Value;
				if (spacingAbove.HasValue)
				{
					if (!ViewModel.IsSameLineSpacingBefore || !Compare((float)spacingAbove.Value, ViewModel.LineSpacingBefore))
						p.setSpacingBeforeInPoints((float)spacingAbove.Value);
				}
				decimal? spacingBelow = SpacingBelowCtrl.Value;
				if (spacingBelow.HasValue)
				{
					if (!ViewModel.IsSameLineSpacingAfter || !Compare((float)spacingBelow.Value, ViewModel.LineSpacingAfter))
						p.setSpacingAfterInPoints((float)spacingBelow.Value);
				}
				return p;
			}
		}

		/// <summary>
		/// Only signals acceptance; the result is read afterwards through the ParagraphProperties
		/// getter.
		/// </summary>
		private void OnButtonOK(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
		/// <summary>
		/// The array and both maps are rebuilt on each access but refer to the same control
		/// instances, so the lookups by button reference still match.
		/// </summary>
		private ToggleButton[] AlignmentButtons => new[] { AlignLeftBtn, AlignCenterBtn, AlignRightBtn, AlignJustifyBtn };

		/// <summary>
		/// The indexer throws KeyNotFoundException for an alignment outside these four values.
		/// </summary>
		private Dictionary<TextAlignment, ToggleButton> AlignmentTypeToButton => new()
		{
			{ TextAlignment.LEFT, AlignLeftBtn },
			{ TextAlignment.CENTER, AlignCenterBtn },
			{ TextAlignment.RIGHT, AlignRightBtn },
			{ TextAlignment.JUSTIFY, AlignJustifyBtn }
		};

		private Dictionary<ToggleButton, TextAlignment> ButtonToAlignmentType => new()
		{
			{ AlignLeftBtn, TextAlignment.LEFT },
			{ AlignCenterBtn, TextAlignment.CENTER },
			{ AlignRightBtn, TextAlignment.RIGHT },
			{ AlignJustifyBtn, TextAlignment.JUSTIFY },
		};

		/// <summary>
		/// The SelectionChanged handlers are attached before the values are assigned, so setting
		/// SelectedIndex below updates the enabled state whenever the index changes.
		/// </summary>
		private void DialogWindowBase_Loaded(object sender, RoutedEventArgs e)
		{
			foreach (ToggleButton alignBtn in AlignmentButtons)
			{
				// Checking one button sets the others to false. That raises Unchecked rather than
				// Checked, so the handler does not recurse.
				alignBtn.Checked += (s, ev) =>
				{
					foreach (ToggleButton tbtn in AlignmentButtons)
						tbtn.IsChecked = s == tbtn;
				};
			}

			SpecialIndentCombo.SelectionChanged += (s, ev) => OnSpecialIndentationChanged();
			LineSpacingCombo.SelectionChanged += (s, ev) => OnLineSpacingComboChanged();

			/// Init values.

			if (ViewModel.IsSameAlignment)
				AlignmentTypeToButton[ViewModel.AlignmentType].IsChecked = true;

			// The indent field and the special-indent field share one range, applied before any
			// value is assigned.
			decimal minIndent = (decimal)ViewModel.MinIndent;
			decimal maxIndent = (decimal)ViewModel.MaxIndent;
			SetMinMax(minIndent, maxIndent, IndentationBeforeNumeric, SpecialIndentNumeric);

			if (ViewModel.IsSameIndentation)
				IndentationBeforeNumeric.Value = (decimal)ViewModel.Indentation;

			if (ViewModel.IsSameSpecialIndentation)
			{
				SpecialIndentCombo.SelectedIndex = SpecialIndentIdx(ViewModel.SpecialIndent);
				SpecialIndentNumeric.Value = (decimal)System.Math.Abs(ViewModel.SpecialIndentation);
			}
			else
				OnSpecialIndentationChanged();

			decimal minSpacingPoints = (decimal)ViewModel.MinSpacingPoints;
			decimal maxSpacingPoints = (decimal)ViewModel.MaxSpacingPoints;
			// Spacing above, spacing below and the exact point spacing share the point range; the
			// "multiple" field uses the line range.
			SetMinMax(minSpacingPoints, maxSpacingPoints, SpacingAboveCtrl, SpacingBelowCtrl, LineSpacingInPointsNumeric);

			decimal minSpacingLines = (decimal)ViewModel.MinSpacingLines;
			decimal maxSpacingLines = (decimal)ViewModel.MaxSpacingLines;
			SetMinMax(minSpacingLines, maxSpacingLines, LineSpacingInLinesNumeric);

			if (ViewModel.IsSameLineSpacing)
			{
				// The numeric for the selected category gets the spacing and the other gets 0.
				// Switching categories later therefore shows 0 rather than an empty field.
				LineSpacingCombo.SelectedIndex = LineSpacingIdx(ViewModel.LineSpacingType, ViewModel.LineSpacing);
				decimal spacing = (decimal)ViewModel.LineSpacing;
				LineSpacingInPointsNumeric.Value = LineSpacingCombo.SelectedIndex == 3 ? spacing : 0;
				LineSpacingInLinesNumeric.Value = LineSpacingCombo.SelectedIndex == 4 ? spacing : 0;
			}
			else
				OnLineSpacingComboChanged();

			if (ViewModel.IsSameLineSpacingBefore)
				SpacingAboveCtrl.Value = (decimal)ViewModel.LineSpacingBefore;

			if (ViewModel.IsSameLineSpacingAfter)
				SpacingBelowCtrl.Value = (decimal)ViewModel.LineSpacingAfter;
		}

		private void SetMinMax(decimal min, decimal max, params NumericUpDownCrtl[] numerics)
		{
			foreach (NumericUpDownCrtl numeric in numerics)
			{
				numeric.Minimum = min;
				numeric.Maximum = max;
			}
		}

		private void OnSpecialIndentationChanged()
		{
			// The amount can be edited only for first line or hanging; both -1 and "none" disable
			// it.
			SpecialIndentNumeric.IsEnabled = SpecialIndentCombo.SelectedIndex > 0;
		}

		private void OnLineSpacingComboChanged()
		{
			// "Exactly" shows the points field and hides the lines field; "multiple" does the
			// reverse. An empty value becomes 0 so that the getter does not discard the choice.
			if (LineSpacingCombo.SelectedIndex == 3)
			{
				LineSpacingInPointsNumeric.IsEnabled = true;
				LineSpacingInPointsNumeric.Visibility = Visibility.Visible;
				if (!LineSpacingInPointsNumeric.Value.HasValue)
					LineSpacingInPointsNumeric.Value = 0;
				LineSpacingInLinesNumeric.Visibility = Visibility.Hidden;
			}
			else if (LineSpacingCombo.SelectedIndex == 4)
			{
				LineSpacingInLinesNumeric.IsEnabled = true;
				LineSpacingInPointsNumeric.Visibility = Visibility.Hidden;
				LineSpacingInLinesNumeric.Visibility = Visibility.Visible;
				if (!LineSpacingInLinesNumeric.Value.HasValue)
					LineSpacingInLinesNumeric.Value = 0;
			}
			else
			{
				// Presets and no selection disable both fields but leave their visibility as it
				// was.
				LineSpacingInPointsNumeric.IsEnabled = false;
				LineSpacingInLinesNumeric.IsEnabled = false;
			}
		}
	}
}

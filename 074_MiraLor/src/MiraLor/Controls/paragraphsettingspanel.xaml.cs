/*
 * Edits paragraph formatting for a text editor: alignment, left indent, first-line or hanging
 * indent, line spacing, and spacing before and after. When the panel loads, it reads a
 * TextEditorViewModel from DataContext, sets the numeric ranges, and fills each control only where
 * the view model reports one shared value. Controls for mixed values stay blank. SetProps later
 * compares every control with the view model and writes only changed or previously mixed values
 * into the given ParagraphProperties. Combo indexes are turned into enum values by paired static
 * helpers, so their index order must match the entries in the string arrays.
 */
#pragma warning disable CS8632
#pragma warning disable CS8669

using Fluent;
using QuareFen.Wpf.Controls;
using DocumentLibrary;
using OfficeSuite.Localization.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for ParagraphSettingsPanel.xaml
    /// </summary>
    public partial class ParagraphSettingsPanel : StackPanel
    {
        /// <summary>
        /// The line-spacing index convention used by the helpers below follows this order: 0
        /// single, 1 one and a half, 2 double, 3 exactly (points), 4 multiple (lines).
        /// </summary>
        public static string[] LineSpacings = { 
            OfficeStrings.ParagraphDialog_LineSpacingSingle,
            OfficeStrings.ParagraphDialog_LineSpacingOneAndHalfLine,
            OfficeStrings.ParagraphDialog_LineSpacingDouble,
            OfficeStrings.ParagraphDialog_LineSpacingExactly,                                
            OfficeStrings.ParagraphDialog_LineSpacingMultiple
        };

        /// <summary>
        /// Same order as SpecialIndentIdx: 0 none, 1 first line, 2 hanging.
        /// </summary>
        public static string[] SpecialIndentations = { 
            OfficeStrings.ParagraphDialog_FirstLineIndentNone,
            OfficeStrings.ParagraphDialog_FirstLineIndentFirstLine,
            OfficeStrings.ParagraphDialog_FirstLineIndentHanging
        };

#pragma warning disable CS1591
        /// <summary>
        /// Uses an AutomatableContainerPeer for this panel only while AutomatableContainers.Enabled
        /// is set; otherwise it uses the default StackPanel peer.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return AutomatableContainers.Enabled
                ? (AutomationPeer)new AutomatableContainerPeer(this)
                : base.OnCreateAutomationPeer();
        }

#pragma warning restore CS1591
        /// <summary>
        /// Null when DataContext is not a TextEditorViewModel; the Loaded handler and SetProps use
        /// it without checks, so the DataContext must be set first.
        /// </summary>
        TextEditing.TextEditorViewModel ViewModel
        {
            get { return DataContext as TextEditing.TextEditorViewModel; }
        }

        public ParagraphSettingsPanel()
        {
            InitializeComponent();            
        }
        
        /// <summary>
        /// Every value other than FIRST_LINE and NONE maps to 2, the hanging entry.
        /// </summary>
        static int SpecialIndentIdx(SpecialIndentationTypes indent)
        {
            switch (indent)
            {
                case SpecialIndentationTypes.FIRST_LINE: return 1;
                case SpecialIndentationTypes.NONE: return 0;
                default: return 2;
            }
        }

        /// <summary>
        /// Inverse of SpecialIndentIdx. Any index other than 0 or 1, including -1, gives HANGING,
        /// which is why SetProps calls this only after excluding -1.
        /// </summary>
        static SpecialIndentationTypes SpecialIndentation(int idx)
        {
            switch (idx)
            {
                case 1: return SpecialIndentationTypes.FIRST_LINE;
                case 0: return SpecialIndentationTypes.NONE;
                default: return SpecialIndentationTypes.HANGING;
            }
        }

        /// <summary>
        /// Point units always mean "exactly" (3). Percent values are matched to the presets within
        /// 0.001, for example 1.5 gives 1, while 1.2 falls through to 4 (multiple).
        /// </summary>
        static int LineSpacingIdx(SpacingUnits spacing, float lineSpacing)
        {
            if (spacing == SpacingUnits.UNITS_POINTS)
                return 3;
            if (Compare(1, lineSpacing)) return 0;
            if (Compare(1.5f, lineSpacing)) return 1;
            if (Compare(2, lineSpacing)) return 2;
            return 4;
        }

        /// <summary>
        /// Modes 3 and 4 read the visible numeric box and use 1.0 when it is empty; an index of -1
        /// yields 0, which SetProps never applies.
        /// </summary>
        private float LineSpacingValue(int lineSpacingIdx)
        {
            switch (lineSpacingIdx)
            {
                case 4: 
                    return (float)(LineSpacingInLinesNumeric.Value ?? 1.0m);
                case 3: 
                    return (float)(LineSpacingInPointsNumeric.Value ?? 1.0m);
                case 2: return 2.0f;
                case 1: return 1.5f;
                case 0: return 1.0f;
            }
            return 0.0f;
        }

        /// <summary>
        /// Only "exactly" is in points; the presets and "multiple" all use percent units with
        /// values such as 1.0, 1.5 or 2.0.
        /// </summary>
        static SpacingUnits LineSpacingType(int lineSpacingIdx)
        {
            if (lineSpacingIdx == 3)
                return SpacingUnits.UNITS_POINTS;
            return SpacingUnits.UNITS_PERCENTS;
        }

        /// <summary>
        /// The 0.001 tolerance absorbs rounding from float and decimal conversions, so 1.5m cast to
        /// float still matches 1.5f.
        /// </summary>
        static bool Compare(float a, float b) { return Math.Abs(a - b) < 0.001; }

        /// <summary>
        /// A property is written when the selection had mixed values (IsSame... false) or the
        /// control differs from the shared value; null numerics and unselected combos (-1) leave
        /// that property untouched in props.
        /// </summary>
        public void SetProps(ParagraphProperties props)
        {
            var checkedAlignmentButton = AlignmentButtons.FirstOrDefault(tb => tb.IsChecked == true);
            if (checkedAlignmentButton != null)
            { 
                // The dictionary lookup is reached only when IsSameAlignment is true, because ||
                // stops at the first true operand.
                if (!ViewModel.IsSameAlignment || checkedAlignmentButton != AlignmentTypeToButton[ViewModel.AlignmentType])
                {
                    props.setAlignment(ButtonToAlignmentType[checkedAlignmentButton]);
                }
            }

            var indentationVal = IndentationBeforeNumeric.Value;
            if (indentationVal != null)
            {
                if (!ViewModel.IsSameIndentation || 
                    !Compare((float)indentationVal.Value, ViewModel.Indentation))
                {
                    props.setIndentationInPoints((float)indentationVal.Value);
                }
            }

            int specialIndentationIdx = SpecialIndentCombo.SelectedIndex;
            // A blank amount counts as 0, so picking "first line" with an empty box writes a
            // 0-point indent.
            var specIndentationVal = SpecialIndentNumeric.Value ?? 0.0m;
            if (specialIndentationIdx != -1)
            {
                // The view model holds a signed SpecialIndentation, but the box shows its
                // magnitude and the type carries the direction, so the absolute value is compared.
                if (!ViewModel.IsSameSpecialIndentation ||
                    specialIndentationIdx != SpecialIndentIdx(ViewModel.SpecialIndent) ||
                    !Compare((float)specIndentationVal, Math.Abs(ViewModel.SpecialIndentation)))
                {
                    SpecialIndentationTypes indentType = SpecialIndentation(specialIndentationIdx);
                    props.setFirstLineIndentationInPoints(indentType, (float)specIndentationVal);
                }
            }

            int lineSpacingIdx = LineSpacingCombo.SelectedIndex;
            // Computed before the -1 check; the value is simply unused when nothing is selected.
            float lineSpacing = LineSpacingValue(lineSpacingIdx);
            if (lineSpacingIdx != -1)
            {
                // Example: the view model holds 1.0 in percent units and the user picks double;
                // index 2 differs from 0, so setLineSpacing(2.0, UNITS_PERCENTS) is called.
                if (!ViewModel.IsSameLineSpacing || 
                    lineSpacingIdx != LineSpacingIdx(ViewModel.LineSpacingType, ViewModel.LineSpacing) ||
                    !Compare(lineSpacing, ViewModel.LineSpacing))
                {
                    SpacingUnits lineSpacingType = LineSpacingType(lineSpacingIdx);
                    props.setLineSpacing(lineSpacing, lineSpacingType);
                }
            }
            
            var spacingAboveVal = SpacingAboveCtrl.Value;
            if (spacingAboveVal != null)
            {
                if (!ViewModel.IsSameLineSpacingBefore ||
                    !Compare((float)spacingAboveVal.Value, ViewModel.LineSpacingBefore))
                {
                    props.setSpacingBeforeInPoints((float)spacingAboveVal.Value);
                }
            }

            var spacingBelowVal = SpacingBelowCtrl.Value;
            if (spacingBelowVal != null)
            {
                if (!ViewModel.IsSameLineSpacingAfter ||
                    !Compare((float)spacingBelowVal.Value, ViewModel.LineSpacingAfter))
                {
                    props.setSpacingAfterInPoints((float)spacingBelowVal.Value);
                }
            }
        }

        /// <summary>
        /// A new array is built on every access; its order has no meaning beyond iteration.
        /// </summary>
        ToggleButton[] AlignmentButtons { get { return new ToggleButton[] { AlignLeftBtn, AlignCenterBtn, AlignRightBtn, AlignJustifyBtn }; } }

        /// <summary>
        /// Rebuilt on every access; it must stay the exact inverse of ButtonToAlignmentType.
        /// </summary>
        Dictionary<DocumentLibrary.TextAlignment, ToggleButton> AlignmentTypeToButton
        {
            get
            {
                return new Dictionary<DocumentLibrary.TextAlignment, ToggleButton>
                {
                    { DocumentLibrary.TextAlignment.LEFT, AlignLeftBtn }, { DocumentLibrary.TextAlignment.CENTER, AlignCenterBtn },
                    { DocumentLibrary.TextAlignment.RIGHT, AlignRightBtn }, { DocumentLibrary.TextAlignment.JUSTIFY, AlignJustifyBtn }
                };
            }
        }
        Dictionary<ToggleButton, DocumentLibrary.TextAlignment> ButtonToAlignmentType
        {
            get
            {
                return new Dictionary<ToggleButton, DocumentLibrary.TextAlignment>
                {
                    { AlignLeftBtn, DocumentLibrary.TextAlignment.LEFT}, { AlignCenterBtn, DocumentLibrary.TextAlignment.CENTER },
                    { AlignRightBtn, DocumentLibrary.TextAlignment.RIGHT }, { AlignJustifyBtn, DocumentLibrary.TextAlignment.JUSTIFY }
                };
            }
        }

        /// <summary>
        /// Events are wired before controls are filled, so the SelectedIndex assignments below
        /// raise the enable updates through SelectionChanged.
        /// </summary>
        private void StackPanel_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (var alignButton in AlignmentButtons)
            {
                // Makes the four toggle buttons act as one radio group: checking one clears the
                // others, and re-setting the sender to true raises no new Checked because it is
                // already checked.
                alignButton.Checked += (object s, RoutedEventArgs ev) =>
                {
                    foreach (var button in AlignmentButtons)                    
                        button.IsChecked = s == button;                    
                };
            }

            SpecialIndentCombo.SelectionChanged += (object s, SelectionChangedEventArgs ev) => UpdateSpecIndentEnabled();
            LineSpacingCombo.SelectionChanged += (object s, SelectionChangedEventArgs ev) => UpdateSpacingEnabled();

            if (ViewModel.IsSameAlignment)
            {
                AlignmentTypeToButton[ViewModel.AlignmentType].IsChecked = true;
            }

            decimal minIndent = (decimal)ViewModel.MinIndent;
            decimal maxIndent = (decimal)ViewModel.MaxIndent;
            // The left indent and the special indent share the view model's indent range.
            SetMinMax(minIndent, maxIndent, IndentationBeforeNumeric, SpecialIndentNumeric);

            if (ViewModel.IsSameIndentation)
            {
                IndentationBeforeNumeric.Value = (decimal)ViewModel.Indentation;
            }

            // With mixed values the combo keeps its existing selection and no selection change
            // fires, so the enable state is refreshed directly.
            if (ViewModel.IsSameSpecialIndentation)
            {
                SpecialIndentCombo.SelectedIndex = SpecialIndentIdx(ViewModel.SpecialIndent);
                // Only the magnitude is shown; the combo selection gives the direction.
                SpecialIndentNumeric.Value = (decimal)Math.Abs(ViewModel.SpecialIndentation);
            }
            else
                UpdateSpecIndentEnabled();

            decimal minSpacePoints = (decimal)ViewModel.MinSpacingPoints;
            decimal maxSpacePoints = (decimal)ViewModel.MaxSpacingPoints;
            // One point range serves spacing before, spacing after and exact line spacing; the
            // line range below applies only to "multiple".
            SetMinMax(minSpacePoints, maxSpacePoints, 
                SpacingAboveCtrl, SpacingBelowCtrl, LineSpacingInPointsNumeric);
            
            decimal minSpaceLines = (decimal)ViewModel.MinSpacingLines;
            decimal maxSpaceLines = (decimal)ViewModel.MaxSpacingLines;
            SetMinMax(minSpaceLines, maxSpaceLines, LineSpacingInLinesNumeric);

            if (ViewModel.IsSameLineSpacing)
            {
                LineSpacingCombo.SelectedIndex = LineSpacingIdx(ViewModel.LineSpacingType, ViewModel.LineSpacing);
                decimal lineSpacingValue = (decimal)ViewModel.LineSpacing;
                // Only the box for the selected mode gets the real value; the other is reset to 0.
                LineSpacingInPointsNumeric.Value = LineSpacingCombo.SelectedIndex == 3 ? lineSpacingValue : 0;
                LineSpacingInLinesNumeric.Value = LineSpacingCombo.SelectedIndex == 4 ? lineSpacingValue : 0;
            }
            else
                UpdateSpacingEnabled();

            // Left empty when mixed, so SetProps skips spacing before unless the user types a
            // value.
            if (ViewModel.IsSameLineSpacingBefore)            
                SpacingAboveCtrl.Value = (decimal)ViewModel.LineSpacingBefore;            

            if (ViewModel.IsSameLineSpacingAfter)
                SpacingBelowCtrl.Value = (decimal)ViewModel.LineSpacingAfter; 
           
        }

        /// <summary>
        /// Applies one range to every control passed in; no control is changed when none is given.
        /// </summary>
        void SetMinMax(decimal min, decimal max, params NumericUpDownCrtl[] numerics)
        {
            foreach (var numeric in numerics)
            {
                numeric.Minimum = min;
                numeric.Maximum = max;
            }
        }        

        private void UpdateSpecIndentEnabled()
        {
            // "None" (0) and no selection (-1) both disable the amount box.
            SpecialIndentNumeric.IsEnabled = SpecialIndentCombo.SelectedIndex > 0;
        }

        private void UpdateSpacingEnabled()
        {
            // The points and lines boxes share one place on screen, so one is shown and the other
            // hidden; a null value becomes 0 so the box shows a number.
            if (LineSpacingCombo.SelectedIndex == 3) // exactly line
            {
                LineSpacingInPointsNumeric.IsEnabled = true;
                LineSpacingInPointsNumeric.Visibility = Visibility.Visible;
                if (LineSpacingInPointsNumeric.Value == null)
                    LineSpacingInPointsNumeric.Value = (decimal)0;
                LineSpacingInLinesNumeric.Visibility = Visibility.Hidden;
            }
            else if (LineSpacingCombo.SelectedIndex == 4) // multiple lines
            {                
                LineSpacingInLinesNumeric.IsEnabled = true;
                LineSpacingInPointsNumeric.Visibility = Visibility.Hidden;
                LineSpacingInLinesNumeric.Visibility = Visibility.Visible;                
                if (LineSpacingInLinesNumeric.Value == null)
                    LineSpacingInLinesNumeric.Value = (decimal)0;
            }
            else
            {                
                // For the presets both boxes are only disabled; whichever box was last visible
                // keeps its visibility.
                LineSpacingInPointsNumeric.IsEnabled = false;
                LineSpacingInLinesNumeric.IsEnabled = false;
            }
        }

    }
}

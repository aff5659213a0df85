/*
 * Base view model for the shape property panels, wrapping an edit interface T. Changes go through
 * ChangeShape, which drops them when editing is restricted or no implementer exists. They are
 * finalized only by CommitChange, which first has to pass the edit gate. Derived setters use
 * SetShapeProperty or SetIfDifferent, and unit helpers convert between the inches shown in panels
 * and the points the editor works in. Palette properties fall back to default color sets when the
 * implementer has no theme colors.
 */
using System;
using System.Runtime.CompilerServices;
using DocumentLibrary;
using QuareFen.Wpf.Controls;
using static MiraLor.Commands.BeginEditGate;

namespace MiraLor.Controls
{
    public abstract class ShapeSheetPropertiesViewModel<T> : ViewModelBase
        where T : IShapeGenericEditBase
    {
        /// <summary>
        /// May be null; each use in this class checks for that first.
        /// </summary>
        protected readonly T? Implementer;

        public ShapeSheetPropertiesViewModel(T implementer)
        {
            Implementer = implementer;
        }

        /// <summary>
        /// In both early-return cases func is not run and default(R) comes back, so callers cannot
        /// tell a skipped change from one that returned default.
        /// </summary>
        public R? ChangeShape<R>(Func<R?> func)
        {
            if (IsEditingRestricted)
                return default(R);

            if (Implementer == null)
                return default(R);

            return Implementer.ChangeShape(func);
        }

        /// <summary>
        /// Returns without committing when TryPassEditGate fails.
        /// </summary>
        public void CommitChange()
        {
            if (!TryPassEditGate())
                return;

            Implementer?.CommitChange();
        }

        public System.Windows.Input.ICommand CommitChangeCmd => new DelegateCommand((arg) =>
        {
            CommitChange();
        });

        /// <summary>
        /// Wraps the action as a function returning 0, so both overloads share one path and one
        /// commit rule.
        /// </summary>
        protected void SetShapeProperty(Action setter, bool commit)
        {
            SetShapeProperty( () =>
            {
                setter();
                return 0;
            }, commit);
        }

        /// <summary>
        /// With commit true, CommitChange runs after ChangeShape even when the change was skipped
        /// or threw.
        /// </summary>
        protected R SetShapeProperty<R>(Func<R> setter, bool commit)
        {
            try
            {
                return ChangeShape(setter);
            }
            finally
            {
                // even if an exception was thrown, we have to commit in order to maintain consistency
                if (commit)
                {
                    CommitChange();
                }
            }
        }

        protected static double ToPoints(double inches)
        {
            return MeasureUnitsManager.ConvertWithoutRounding(UnitType.Inch, UnitType.Point, inches);
        }

        /// <summary>
        /// A null point value counts as 0, so a missing editor reads as 0 inches.
        /// </summary>
        protected static double ToInches(double? points)
        {
            return MeasureUnitsManager.ConvertWithoutRounding(UnitType.Point, UnitType.Inch, points ?? 0);
        }

        /// <summary>
        /// Uses the rounding Convert, where the two helpers above use ConvertWithoutRounding.
        /// </summary>
        protected static double ToInchesRound(double? points)
        {
            return MeasureUnitsManager.Convert(UnitType.Point, UnitType.Inch, points ?? 0);
        }

        /// <summary>
        /// Compares the new value with the current value of the property. If different, converts it to points, sets it
        /// through the setter without committing, and notifies the given member of the change.
        /// </summary>
        protected void SetIfDifferent(Action<float> setter, double newVal, string notify = "", [CallerMemberName] string propName = "")
        {
            // Reads the current value by reflection from the calling property's name. For example,
            // setting PictureHeight reads PictureHeight's getter, which returns inches.
            var curVal = GetType()?.GetProperty(propName)?.GetValue(this, null);
            // A property that cannot be found sets unconditionally. Otherwise only differences
            // above 0.001 go through, so 2.0 to 2.0005 is skipped while 2.0 to 2.01 is applied; a
            // non-double current value sets nothing.
            if (curVal == null || (curVal is double oldVal && Math.Abs(newVal - oldVal) > 0.001))
            {
                SetShapeProperty(() => setter((float)ToPoints(newVal)), false);

                if (!string.IsNullOrEmpty(notify))
                {
                    NotifyPropertyChanged(notify);
                }
            }
        }

        public ColorItem? ToColorItem(DrawMLColor drawMLColor)
        {
            return Implementer?.ToColorItem(drawMLColor);
        }

        public DrawMLColor? ToDrawMLColor(ColorItem colorItem)
        {
            return Implementer?.ToDrawMLColor(colorItem);
        }

        /// <summary>
        /// Each palette falls back to its DefaultColorPaletteItems set when there is no implementer
        /// or no theme colors view model.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ColorItem?>? HeaderPaletteColors =>
            Implementer?.ThemeColorsViewModel?.HeaderPaletteColors ?? DefaultColorPaletteItems.HeaderPaletteItems;
        public System.Collections.Generic.IEnumerable<ColorItem?>? MainPaletteColors =>
            Implementer?.ThemeColorsViewModel?.MainPaletteColors ?? DefaultColorPaletteItems.MainPaletteItems;
        public System.Collections.Generic.IEnumerable<ColorItem?>? StandardPaletteColors =>
            Implementer?.ThemeColorsViewModel?.StandardPaletteItems ?? DefaultColorPaletteItems.StandardPaletteItems;

        /// <summary>
        /// A new transparent ColorItem is built on each read.
        /// </summary>
        public ColorItem AutomaticColor => new ColorItem(System.Windows.Media.Colors.Transparent, null);

    }
}

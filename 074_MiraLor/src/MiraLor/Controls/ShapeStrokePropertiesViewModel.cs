/*
 * A view model exposes a shape's outline: whether the shape can have one, its dash type, color and
 * width, and commands to add or remove it. Reads go through GetShapeStrokeProperty, which returns
 * the type's default unless the current StrokeType is among the given dash types. Writes go
 * through SetShapeStrokeProperty, which runs the same check inside ChangeShape and then calls
 * CommitChange when asked. A stroke type of LD_NOT_SET stands for no line, so color, width and the
 * dash list read as defaults until a line exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DocumentLibrary;

namespace MiraLor.Controls
{
    internal sealed class MSPresetDashing : MSPreset<LineDashType> { }

    internal class ShapeStrokePropertiesViewModel : BaseShapePropertiesViewModel {
        /// <summary>
        /// Lists every dash type except LD_NOT_SET. Passing this list makes color, width and the
        /// dash list apply only while a line exists.
        /// </summary>
        private static readonly LineDashType[] SOLID_TYPES = new LineDashType[] {
            LineDashType.LD_SOLID,
            LineDashType.LD_SYS_DASH,
            LineDashType.LD_SYS_DOT,
            LineDashType.LD_SYS_DASH_DOT,
            LineDashType.LD_SYS_DASH_DOT_DOT,
            LineDashType.LD_DOT,
            LineDashType.LD_DASH,
            LineDashType.LD_LONG_DASH,
            LineDashType.LD_DASH_DOT,
            LineDashType.LD_LONG_DASH_DOT,
            LineDashType.LD_LONG_DASH_DOT_DOT
        };

        /// <summary>
        /// All LineDashType values feed the StrokeTypes list, LD_NOT_SET included.
        /// </summary>
        private readonly IEnumerable<LineDashType> PresetDashings = Enum.GetValues(typeof(LineDashType)).Cast<LineDashType>();

        public ShapeStrokePropertiesViewModel(IShapeEdit implementer) : base(implementer) { }

        // supports property

        public Boolean SupportsStroke => IShapeEditor?.canHaveLine() ?? false;

        // properties

        public LineDashType StrokeType
        {
            // A null IShapeEditor, a shape without a line, or a null dashing all read as
            // LD_NOT_SET, because a null hasNoLine() result compared with false is false.
            get => IShapeEditor?.hasNoLine() == false ? IShapeEditor?.getLineDashing() ?? LineDashType.LD_NOT_SET : LineDashType.LD_NOT_SET;
            set
            {
                // Unchanged values are skipped. A change commits at once with no type check,
                // because the type list is empty, and LD_NOT_SET removes the line instead of
                // setting a dashing.
                if (value != this.StrokeType)
                {
                    SetShapeStrokeProperty(() =>
                    {
                        if (value == LineDashType.LD_NOT_SET)
                        {
                            IShapeEditor.removeLine();
                        }
                        else
                        {
                            IShapeEditor.setLineDashing(value);
                        }
                    }, true);

                    OnStrokeTypeChanged();
                }
            }
        }

        public ColorItem StrokeColor
        {
            get => GetShapeStrokeProperty(() => ToColorItem(IShapeEditor?.getLineColor()), SOLID_TYPES);
            set
            {
                if (value != null)
                {
                    SetShapeStrokeProperty(() =>
                    {
                        var drawMLColor = ToDrawMLColor(value);

                        IShapeEditor.setLineColor(drawMLColor);
                    }, true, SOLID_TYPES);
                }
            }
        }

        public MSPresetDashing SelectedMSStrokeType
        {
            get => this.MSPresetPatternFromPresetPattern(this.StrokeType);
            set
            {
                if(value != null)
                {
                    this.StrokeType = value.Preset;
                }
            }
        }

        public IEnumerable<MSPresetDashing> StrokeTypes => 
            this.GetShapeStrokeProperty(() => PresetDashings.Select(this.MSPresetPatternFromPresetPattern), SOLID_TYPES);

        /// <summary>
        /// Each call builds a new preset whose image is the application resource named by the enum
        /// value, so LD_DASH looks up "LD_DASH".
        /// </summary>
        private MSPresetDashing MSPresetPatternFromPresetPattern(LineDashType preset) => new MSPresetDashing
        {
            Preset = preset,

            Image = Application.Current.Resources.Image(preset.ToString())
        };

        public Decimal StrokeWidth
        {
            get => GetShapeStrokeProperty(() => (Decimal)IShapeEditor?.getLineWidth(), SOLID_TYPES);
            // Width is sent to the editor as Single, and commit is false, so CommitChange is not
            // called for width edits.
            set => SetShapeStrokeProperty(() => IShapeEditor.setLineWidth((Single)value), false, SOLID_TYPES);
        }

        // commands

        public ICommand SetStrokeCmd
            => new DelegateCommand(arg =>
            {
                SetShapeStrokeProperty(() =>
                {
                    IShapeEditor.addLine();
                    // Notices are raised inside the change after addLine, so StrokeType already
                    // reads the new line.
                    OnStrokeTypeChanged();
                }, true);
            });

        public ICommand RemoveStrokeCmd
            => new DelegateCommand(arg =>
            {
                SetShapeStrokeProperty(() => IShapeEditor.removeLine(), true);

                // All four notices are raised without checking the type, since after removal each
                // property reads its default.
                NotifyPropertyChanged("StrokeType");
                NotifyPropertyChanged("StrokeColor");
                NotifyPropertyChanged("StrokeWidth");
                NotifyPropertyChanged("StrokeTypes");
            });

        private void OnStrokeTypeChanged()
        {
            NotifyPropertyChanged("StrokeType");

            // Only while a line exists do color, width and the dash list hold values to re-read.
            if (StrokeType != LineDashType.LD_NOT_SET)
            {
                NotifyPropertyChanged("StrokeColor");
                NotifyPropertyChanged("StrokeWidth");
                NotifyPropertyChanged("StrokeTypes");
            }
        }

        /// <summary>
        /// Wraps the Action in a Func that returns 0, so the one generic overload serves both.
        /// </summary>
        private void SetShapeStrokeProperty(Action setter, Boolean commit, params LineDashType[] types)
            => SetShapeStrokeProperty(() =>
                {
                    setter();

                    return 0;
                }, commit, types);

        private R SetShapeStrokeProperty<R>(Func<R> setter, Boolean commit, params LineDashType[] types)
        {
            try
            {
                // The type check runs inside ChangeShape. The finally block commits even if the
                // setter throws or the check fails and returns the default.
                return ChangeShape(() => GetShapeStrokeProperty(setter, types));
            }
            finally
            {
                if (commit)
                {
                    CommitChange();
                }
            }
        }

        private R GetShapeStrokeProperty<R>(Func<R> getter, params LineDashType[] types)
        {
            if (!CheckImplementer(types))
            {
                return default;
            }

            return getter();
        }

        private Boolean CheckImplementer(params LineDashType[] types)
        {
            // An empty type list always passes. Otherwise the current StrokeType must be in the
            // list, so LD_NOT_SET fails against SOLID_TYPES.
            return types != null && types.Length == 0 || Array.IndexOf(types, StrokeType) != -1;
        }
    }
}

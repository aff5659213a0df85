/*
 * Serves as the base for the stroke view models. It adds a shared dash-type property and two
 * helpers that wrap an enum value in an MSPreset for galleries. The dash type reads as null unless
 * the whole selection shares one dashing. Choosing LD_NOT_SET runs SetFillTypeCmd with
 * FillType.MIN_VALUE instead of setting a dash pattern.
 */
using System.Windows;
using System.Windows.Controls;
using DocumentLibrary;
using MiraLor.ResourceManagement;

namespace MiraLor.Controls
{
    public abstract class BaseShapeStrokeViewModel : BaseShapeFillPropertiesViewModel<IShapeLineEditor>
    {
        public BaseShapeStrokeViewModel(IShapeGenericEdit<IShapeLineEditor> implementer) : base(implementer)
        {
        }

        public LineDashType? StrokeType
        {
            // The "is true" test also covers a missing editor, so both a missing editor and mixed
            // dashing give null.
            get { return IShapeEditor?.selectionHasSameLineDashing() is true ? IShapeEditor?.getLineDashing() : null; }
            set
            {
                if (value != StrokeType)
                {
                    SetShapeFillProperty(() =>
                    {
                        if (value == LineDashType.LD_NOT_SET)
                        {
                            SetFillTypeCmd.Execute(FillType.MIN_VALUE);
                        }
                        else
                        {
                            // A null value reaches this call as the enum's default value.
                            IShapeEditor.setLineDashing(value ?? default);
                        }
                    }, true);
                    NotifyPropertyChanged(nameof(StrokeType));
                }
            }
        }

        protected static MSPreset<T> MSPresetPatternFromPresetPattern<T>(T preset)
        {
            // The resource key is the preset's ToString, which for an enum is its member name.
            var rscKey = preset.ToString();
            return new MSPreset<T>
            {
                    Preset = preset,
                    Image = MiraLor.ResourceImageExtensions.Image(Application.Current.Resources,
                            rscKey)
            };
        }

        protected static MSPreset<T> MSPresetImageKeyPatternFromPresetPattern<T>(T preset)
        {
            var rscKey = preset.ToString();
            // Stores only the key string instead of resolving an image from the application
            // resources.
            return new MSPreset<T> { Preset = preset, ImageKey = rscKey };
        }
    }
}

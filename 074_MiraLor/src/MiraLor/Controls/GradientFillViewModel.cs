/*
 * Presents a shape's gradient fill to WPF bindings: the preset gallery, the stop list, the
 * selected stop's color, opacity and brightness, and the gradient type, angle and
 * rotate-with-shape flag. Every read goes through GetShapeGradientProperty with GRADIENT_TYPES,
 * and every write goes through SetShapeGradientProperty, which runs the editor call only while the
 * current FillType is one of those types. GradientIndex is the shared state: the per-stop
 * properties read and write the stop at that index. Each edit that changes the stops resets or
 * moves the index and raises the notifications its dependent bindings need. Images come from the
 * editor as SkBitmapWrapper objects and are turned into WPF images by
 * BitmapInteropUtils.DrawSkBitmapWrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using DocumentLibrary;
using MiraLor.Utils;
using QuareFen.Wpf.Utils;

#nullable disable
#pragma warning disable SA1300 // Element should begin with an upper-case letter (underscored name)
#pragma warning disable SA1401 // Fields should be private

namespace MiraLor.Controls
{
    public class GradientFillViewModel<T> : BaseShapePropertiesViewModel<T> where T : IShapeEditor
    {
        /// <summary>
        /// Fill types treated as gradients: getters pass the whole array, and setters check
        /// membership against it, so FILL_SHADE_SCALE and the rest all count as gradient fills
        /// here.
        /// </summary>
        public static readonly FillType[] GRADIENT_TYPES = {
          FillType.FILL_SHADE,
          FillType.FILL_SHADE_CENTER,
          FillType.FILL_SHADE_RADIAL,
          FillType.FILL_SHADE_RECTANGULAR,
          FillType.FILL_SHADE_SCALE,
          FillType.FILL_SHADE_SHAPE,
          FillType.FILL_SHADE_TITLE
        };

        /// <summary>
        /// Last slider image, passed back as the cache so DrawSkBitmapWrapper can copy into the
        /// same WriteableBitmap while the stripe keeps its 100 x 1 size, instead of allocating a
        /// new one.
        /// </summary>
        private System.Windows.Media.ImageSource CachedGradientPicture;

        public GradientFillViewModel(IShapeGenericEdit<T> implementer)
            : base(implementer)
        {
        }

        public IEnumerable<MSPresetGradient> Gradients
        {
            get
            {
                // The query is deferred, so presets and their images are produced only when the
                // sequence is enumerated, and a fresh image is drawn for each preset on every
                // enumeration.
                return this.GetShapeGradientProperty(() =>
                {
                    return from preset in Enumerable.Range(0, (int)this.GRADIENT_PRESET_COUNT)
                           select this.MSPresetGradientFromPresetPattern(preset);
                });
            }
        }

        private const int GRADIENT_STRIPE_WIDTH = 100;
        private const int GRADIENT_STRIPE_HEIGHT = 1;

        /// <summary>
        /// Thumbnail edge in pixels: 40 times the display scale factor, truncated, so a factor of
        /// 1.25 gives 50 and 1.5 gives 60.
        /// </summary>
        private int GRADIENT_PRESET_IMAGE_SIZE => (int)(40 * UIHelper.GetCurrentDPIScaleFactor());

        /// <summary>
        /// Falls back to 24 presets when there is no editor.
        /// </summary>
        private uint GRADIENT_PRESET_COUNT => this.IShapeEditor?.getPresetGradientFillCount() ?? 24;

        private MSPresetGradient MSPresetGradientFromPresetPattern(int preset)
        {
            return new MSPresetGradient
            {
                Preset = preset,
                Image = this.CreateGradientPresetImage((uint)preset, this.GRADIENT_PRESET_IMAGE_SIZE, this.GRADIENT_PRESET_IMAGE_SIZE)
            };
        }

        /// <summary>
        /// Create gradient preset image based on the selected preset pattern
        /// </summary>
        /// <param name="preset">Which preset gradient should be presented</param>
        /// <param name="width">Width required</param>
        /// <param name="height">Height required</param>
        /// <returns>Gradient preset result image.</returns>
        public System.Windows.Media.ImageSource CreateGradientPresetImage(uint preset, int width, int height)
        {
            // DrawSkBitmapWrapper returns null for a zero-sized bitmap, so a preset can end up
            // with no image.
            return BitmapInteropUtils.DrawSkBitmapWrapper(this.IShapeEditor.createGradientPresetImage(preset, width, height));
        }

        public MSPresetGradient SelectedMSGradient
        {
            set
            {
                // A null selection is ignored and leaves the preset unchanged.
                if (value != null)
                {
                    this.GradientPreset = value.Preset;
                }
            }
        }

        public int GradientPreset
        {
            set
            {
                // The stops are treated as changed and the selection goes back to the first stop;
                // because GradientIndex only notifies when its value changes,
                // OnGradientStopsChanged is still needed to refresh the selected stop's bindings
                // when the index was already 0.
                this.SetShapeGradientProperty(() =>
                {
                    this.IShapeEditor.setGradientFillPreset(value);
                    this.GradientIndex = 0;
                    this.NotifyPropertyChanged("GradientType");
                    this.NotifyPropertyChanged("FillType");
                    this.NotifyPropertyChanged("CanRotateWithShape");
                    this.OnGradientStopsChanged();
                }, commit: true);
            }
        }

        private uint gradientIdx = 0;

        public uint GradientIndex
        {
            get
            {
                return this.gradientIdx;
            }
            set
            {
                // Setting the same index raises nothing; a new index makes bindings re-read the
                // selected stop's color, opacity and brightness.
                if (value != this.GradientIndex)
                {
                    this.gradientIdx = value;
                    this.NotifyPropertyChanged("GradientIndex");
                    this.OnSelectedGradientChanged();
                }
            }
        }

        /// <summary>
        /// When the selected gradient change something in ui should change too
        /// Update the GradientColor.
        /// </summary>
        private void OnSelectedGradientChanged()
        {
            this.NotifyPropertyChanged("GradientColor");
            this.NotifyPropertyChanged("GradientColorOpacity");
            this.NotifyPropertyChanged("GradientBrightness");
        }

        public System.Windows.Media.ImageSource GradientPicture
        {
            get
            {
                return this.GetShapeGradientProperty(() =>
                {
                    // The assignment keeps the drawn image as the cache for the next read.
                    return this.CachedGradientPicture = BitmapInteropUtils.DrawSkBitmapWrapper(this.GradientSliderWrapper, this.CachedGradientPicture);
                });
            }
        }

        /// <summary>
        /// A 100 x 1 pixel stripe; null when there is no editor.
        /// </summary>
        private SkBitmapWrapper GradientSliderWrapper => this.IShapeEditor?.createGradientSliderImage(GRADIENT_STRIPE_WIDTH, GRADIENT_STRIPE_HEIGHT);

        public IList<MSGradientStop> GradientStops
        {
            get
            {
                return this.GetShapeGradientProperty(() =>
                {
                    /// <param name="pos"> the position of the gradient (index) </param>
                    IEnumerable<DrawMLFloatPair> gradients = this.IShapeEditor.getGradientColors();
                    // The second lambda argument is the stop's position, used to fetch that stop's
                    // transparency and brightness, while each pair's first value is the color and
                    // its second the offset. The list is rebuilt from the editor on every read,
                    // including each per-stop getter below.
                    return gradients.Select(
                      (gc, pos) => new MSGradientStop
                      {
                          Color = this.ToColorItem(gc.first),
                          Offset = gc.second,
                          Opacity = this.IShapeEditor.getGradientColorTransparency((uint)pos),
                          Brightness = this.IShapeEditor.getGradientColorBrightness((uint)pos)
                      }).ToList();
                });
            }
        }

        public ColorItem GradientColor
        {
            get
            {
                return this.GetGradientColor(this.GradientIndex);
            }
            set
            {
                this.SetGradientColor(this.GradientIndex, value);
            }
        }

        private ColorItem GetGradientColor(uint pos)
        {
            // pos must be below the stop count, or the list indexer throws
            // ArgumentOutOfRangeException.
            return this.GetShapeGradientProperty(() => this.GradientStops[(int)pos].Color);
        }

        public void SetGradientColor(uint pos, ColorItem value)
        {
            // A null color is ignored.
            if (value != null)
            {
                this.SetShapeGradientProperty(() =>
                {
                    this.IShapeEditor.setGradientStopColor(pos, this.ToDrawMLColor(value));
                    // The slider image and the selected stop's bindings are refreshed after the
                    // color is stored.
                    this.NotifyPropertyChanged("GradientPicture");
                    this.OnSelectedGradientChanged();
                }, commit: true);
            }
        }


        /// <summary>
        /// When the gradients collection changed the ui should be updated
        /// Update the GradientColor.
        /// </summary>
        private void OnGradientStopsChanged()
        {
            this.NotifyPropertyChanged("GradientStops");
            this.NotifyPropertyChanged("GradientPicture");
            this.OnSelectedGradientChanged();
        }

        public decimal GradientColorOpacity
        {
            get
            {
                return this.GetGradientOpacity(this.GradientIndex);
            }
            set
            {
                this.SetGradientOpacity(this.GradientIndex, value);
            }
        }

        private decimal GetGradientOpacity(uint pos)
        {
            // The stop's Opacity field holds the editor's transparency, so the value shown is 100
            // minus it: GRADIENT_STRIPE_WIDTH is 100, and a transparency of 30 reads as 70.
            return this.GetShapeGradientProperty(() => GRADIENT_STRIPE_WIDTH
                    - (decimal)this.GradientStops[(int)pos].Opacity);
        }

        public void SetGradientOpacity(uint pos, decimal value)
        {
            this.SetShapeGradientProperty(() =>
            {
                // Inverse of the getter: an opacity of 70 stores a transparency of 30.
                this.IShapeEditor.setGradientStopTransparency(pos, 100u - (uint)value);
                this.NotifyPropertyChanged("GradientPicture");
                this.NotifyPropertyChanged("GradientColor");
            }, commit: false);
        }

        public decimal GradientBrightness
        {
            get
            {
                return this.GetGradientBrightness(this.GradientIndex);
            }
            set
            {
                this.SetGradientBrightness(this.GradientIndex, value);
            }
        }

        public FillType GradientType
        {
            get
            {
                // FILL_SHADE_SCALE is shown as plain FILL_SHADE; every other type passes through
                // unchanged.
                return this.FillType == FillType.FILL_SHADE_SCALE ? FillType.FILL_SHADE : this.FillType;
            }
            set
            {
                this.SetShapeGradientProperty(() =>
                {
                    this.IShapeEditor.setGradientType(value);
                    // After the type changes, bindings re-read FillType and whether
                    // rotate-with-shape is editable.
                    this.NotifyPropertyChanged("FillType");
                    this.NotifyPropertyChanged("CanRotateWithShape");
                }, commit: true);
            }
        }

        private decimal GetGradientBrightness(uint pos)
        {
            return this.GetShapeGradientProperty(() => this.GradientStops[(int)pos].Brightness);
        }

        public void SetGradientBrightness(uint pos, decimal value)
        {
            this.SetShapeGradientProperty(() =>
            {
                // Brightness is truncated to an int before it is stored, so 12.7 becomes 12.
                this.IShapeEditor.setGradientStopBrightness(pos, (int)value);
                this.NotifyPropertyChanged("GradientPicture");
                this.NotifyPropertyChanged("GradientColor");
            }, commit: false);
        }

        public ICommand MoveGradientCmd
        {
            get
            {
                // The command parameter must be a boxed float; any other type fails the unboxing
                // cast with InvalidCastException.
                return new DelegateCommand((arg) => this.MoveGradient((float)arg));
            }
        }

        private void MoveGradient(float offset)
        {
            this.SetShapeGradientProperty(() =>
            {
                // The index the editor returns for the moved stop becomes the selection.
                uint ix = this.IShapeEditor.moveGradientStop(this.GradientIndex, offset);
                this.NotifyPropertyChanged("GradientPicture");
                this.NotifyPropertyChanged("GradientColor");
                this.GradientIndex = ix;
            }, commit: false);
        }

        public ICommand AddGradientStopCmd
        {
            get
            {
                // Adds a stop next to the selected one; the command parameter is ignored.
                return new DelegateCommand((arg) => this.AddGradient(this.GradientIndex));
            }
        }

        /// <param name="pos">position of the gradient (index) </param>
        private uint AddGradient(uint pos)
        {
            return this.AddGradientPrv(() => this.IShapeEditor.addGradientStopNextToSelected(pos));
        }

        private uint AddGradient(float offset)
        {
            return this.AddGradientPrv(() => this.IShapeEditor.addGradientStop(offset));
        }

        public ICommand AddGradientAtPosCmd
        {
            get
            {
                // As with MoveGradientCmd, the parameter must be a boxed float offset.
                return new DelegateCommand((arg) => this.AddGradient((float)arg));
            }
        }

        /// <summary>
        /// Runs the given editor add call inside the gradient-type guard, refreshes the stop
        /// bindings, then selects the index the add call returned.
        /// </summary>
        private uint AddGradientPrv(Func<uint> addFunc)
        {
            this.SetShapeGradientProperty(() =>
            {
                uint ix = addFunc();
                this.OnGradientStopsChanged();
                this.GradientIndex = ix;
            }, commit: true);
            return 0;
        }

        public ICommand RemoveGradientStopCmd
        {
            get
            {
                return new DelegateCommand((arg) => this.RemoveGradient(this.GradientIndex));
            }
        }

        /// <param name="pos"> the position of the gradient stop (index) </param>
        public void RemoveGradient(uint pos)
        {
            this.SetShapeGradientProperty(() =>
            {
                // With two or fewer stops nothing is removed, so a gradient keeps at least two.
                if (this.GradientStops.Count > 2)
                {
                    this.IShapeEditor.removeGradientStop(pos);
                    this.OnGradientStopsChanged();
                    // The stop before the removed one becomes selected: removing stop 3 selects 2,
                    // and removing stop 0 keeps 0.
                    this.GradientIndex = (pos == 0) ? 0 : pos - 1;
                }
            }, commit: true);
        }

        public LinearGradientDirection LinearGradientDirection
        {
            set
            {
                this.SetShapeGradientProperty(() =>
                {
                    this.IShapeEditor.setLinearGradDirection(value);
                    // Bindings on GradientAngle re-read it once the direction is set.
                    this.NotifyPropertyChanged("GradientAngle");
                }, commit: true);
            }
        }

        public GradientDirection RadialOrRectGradientDirection
        {
            set
            {
                this.SetShapeGradientProperty(() => this.IShapeEditor.setCircleOrRectGradDirection(value), commit: true);
            }
        }

        public decimal GradientAngle
        {
            get
            {
                // The editor's float angle is converted to decimal for binding; the setter
                // converts it back to float.
                return (decimal)this.GetShapeGradientProperty(() => this.IShapeEditor.getFillAngle());
            }
            set
            {
                this.SetShapeGradientProperty(() => this.IShapeEditor.setGradientFillAngle((float)value), commit: false);
            }
        }

        public bool GradientRotateWithShape
        {
            get
            {
                return this.GetShapeGradientProperty(() => this.IShapeEditor.getRotateWithShape());
            }
            set
            {
                this.SetShapeGradientProperty(() => this.IShapeEditor.setRotateWithShape(value), commit: true);
            }
        }

        public bool CanRotateWithShape
        {
            get
            {
                return this.GetShapeGradientProperty(() => this.IShapeEditor.canEditRotateWithShape());
            }
        }

        /// <summary>
        /// Reads pass the full gradient type array to the base class.
        /// </summary>
        private R GetShapeGradientProperty<R>(Func<R> getter)
        {
            return this.GetShapeFillProperty(getter, GRADIENT_TYPES);
        }

        private void SetShapeGradientProperty(Action setter, bool commit)
        {
            // The FillType check sits inside the action, so a write made while the fill is not a
            // gradient type does nothing.
            this.SetShapeFillProperty(() => { if (GRADIENT_TYPES.Contains(this.FillType)) setter(); }, commit);
        }
    }
}

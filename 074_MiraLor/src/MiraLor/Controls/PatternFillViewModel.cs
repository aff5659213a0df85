/*
 * Presents a shape's pattern fill to WPF bindings: the preset patterns with small preview images,
 * the selected preset, and the foreground and background colors. Reads go through
 * GetShapeFillProperty with FILL_PATTERN, and writes run the editor call only while FillType is
 * FILL_PATTERN. Changing either color raises a Patterns notification, so bound galleries re-read
 * the presets and draw their images again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using DocumentLibrary;

#pragma warning disable SA1300 // Element should begin with an upper-case letter (underscored name)

namespace MiraLor.Controls
{
    public class PatternFillViewModel<T> : BaseShapePropertiesViewModel<T> where T : IShapeEditor
    {
        public IEnumerable<MSPresetPattern> Patterns
        {
            get
            {
                // With no editor the null-conditional makes the whole result null rather than an
                // empty sequence; Select is deferred, so previews are drawn as the result is
                // enumerated.
                return this.GetShapeFillPatternProperty(() =>
                    this.IShapeEditor
                        ?.getPresetPatternList()
                        .Select(this.MSPresetPatternFromPresetPattern)
                );
            }
        }

        public PatternFillViewModel(IShapeGenericEdit<T> implementer)
            : base(implementer)
        {
        }

        /// <summary>
        /// Preview images are 8 by 8 pixels.
        /// </summary>
        private const int PATTERN_PRESET_IMAGE_SIZE = 8;
        private const int PATTERNS_TO_SHOW = 48;

        private MSPresetPattern MSPresetPatternFromPresetPattern(PresetPattern preset)
        {
            return new MSPresetPattern
            {
                Preset = preset,
                Image = this.CreatePatternsPresetImage(preset, PATTERN_PRESET_IMAGE_SIZE, PATTERN_PRESET_IMAGE_SIZE)
            };
        }

        /// <summary>
        /// Create patterns preset image based on the selected preset pattern
        /// </summary>
        /// <param name="preset">Which preset pattern should be presented</param>
        /// <param name="width">Width required</param>
        /// <param name="height">Height required</param>
        /// <returns>Pattern preset result image.</returns>
        public System.Windows.Media.ImageSource CreatePatternsPresetImage(PresetPattern preset, int width, int height)
        {
            // DrawSkBitmapWrapper returns null for a zero-sized bitmap, so a preset can end up
            // with no image.
            return this.GetShapeFillPatternProperty(() => BitmapInteropUtils.DrawSkBitmapWrapper(this.IShapeEditor.createPatternPresetImage(preset, width, height)));
        }

        public MSPresetPattern SelectedMSPattern
        {
            get
            {
                // Each read builds a new object carrying only the preset, with no image.
                return new MSPresetPattern
                {
                    Preset = this.SelectedPattern
                };
            }
            set
            {
                // A null selection is ignored and leaves the pattern unchanged.
                if (value != null)
                {
                    this.SelectedPattern = value.Preset;
                }
            }
        }

        public PresetPattern SelectedPattern
        {
            get
            {
                return this.GetShapeFillPatternProperty(() => this.IShapeEditor.getPresetPattern());
            }
            set
            {
                this.SetShapeFillPatternProperty(() => this.IShapeEditor.setPresetPattern(value), commit: true);
            }
        }

        public ColorItem PatternForegroundColor
        {
            get
            {
                return this.GetShapeFillPatternProperty(() => this.ToColorItem(this.IShapeEditor.getPatternForegroundColor()));
            }
            set
            {
                // A null color is ignored.
                if (value != null)
                {
                    this.SetShapeFillPatternProperty(() =>
                    {
                        this.IShapeEditor.setForegroundColor(this.ToDrawMLColor(value));
                        this.NotifyPropertyChanged("Patterns");
                    }, commit: true);
                }
            }
        }

        public ColorItem PatternBackgroundColor
        {
            get
            {
                return this.GetShapeFillPatternProperty(() => this.ToColorItem(this.IShapeEditor.getPatternBackgroundColor()));
            }
            set
            {
                // A null color is ignored.
                if (value != null)
                {
                    this.SetShapeFillPatternProperty(() =>
                    {
                        this.IShapeEditor.setBackgroundColor(this.ToDrawMLColor(value));
                        this.NotifyPropertyChanged("Patterns");
                    }, commit: true);
                }
            }
        }

        private R GetShapeFillPatternProperty<R>(Func<R> getter)
        {
            return this.GetShapeFillProperty(getter, FillType.FILL_PATTERN);
        }

        private void SetShapeFillPatternProperty(Action setter, bool commit)
        {
            // The FillType check sits inside the action, so a write made while the fill is not a
            // pattern does nothing.
            this.SetShapeFillProperty(() => { if (this.FillType == FillType.FILL_PATTERN) setter(); }, commit);
        }
    }
}

/*
 * Exposes the start and end arrowhead settings of the selected line shapes to the ribbon, reading
 * and writing them through the line editor held by the base class. Arrow styles exist in two
 * parallel forms: the raw LineEndType properties and MSPreset wrappers for gallery controls. Each
 * style setter raises change notifications for both forms so they stay in step. Widths and lengths
 * map the editor's not-set value to null. StartArrows and EndArrows build checkable ribbon menu
 * items whose checked state is bound back to the style properties by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DocumentLibrary;
using Fluent;
using MiraLor.ResourceManagement;
using MiraLor.Utils.ValueConverters;

namespace MiraLor.Controls
{
    public class ArrowsViewModel : BaseShapeStrokeViewModel
    {
        /// <summary>
        /// The six end styles offered as choices, in display order; LE_NOT_SET is not offered,
        /// because the getters below use it to mean no value and turn it into null.
        /// </summary>
        private static LineEndType[] LineEndTypes =
        {
            LineEndType.LE_NONE, LineEndType.LE_OVAL, LineEndType.LE_DIAMOND,
            LineEndType.LE_ARROW, LineEndType.LE_TRIANGLE, LineEndType.LE_STEALTH
        };

        public ArrowsViewModel(IShapeGenericEdit<IShapeLineEditor> implementer) : base(implementer)
        {
        }

        public IEnumerable<MSPreset<LineEndType>> ArrowStartStyles
        {
            // Select is deferred, so every enumeration builds fresh MSPreset objects from
            // LineEndTypes.
            get { return LineEndTypes.Select(ToStartLineEndPreset); }
        }

        private MSPreset<LineEndType> ToStartLineEndPreset(LineEndType let)
        {
            return ToLineEndPreset(let, true);
        }

        private MSPreset<LineEndType> ToLineEndPreset(LineEndType let, bool start)
        {
            // The image key is the enum name plus a side suffix: LE_ARROW gives "LE_ARROW_Start"
            // at the start and "LE_ARROW_End" at the end, while LE_NONE uses the single key
            // "LineNone" for both sides.
            return new MSPreset<LineEndType>
            {
                    Preset = let, ImageKey = let == LineEndType.LE_NONE ? "LineNone" : $"{let}_{(start ? "Start" : "End")}"
            };
        }

        public LineEndType ArrowStartStyle
        {
            // Returns LE_NOT_SET when there is no editor, which MSArrowStartStyle turns into null.
            get { return IShapeEditor?.getLineArrowStartType() ?? LineEndType.LE_NOT_SET; }
            set
            {
                // The editor call and both notifications run inside SetShapeFillProperty's action.
                // Both the raw and the preset property are raised because bindings may target
                // either form, and the menu items bind to ArrowStartStyle by name.
                SetShapeFillProperty(() =>
                {
                    IShapeEditor.setLineArrowStartType(value);
                    NotifyPropertyChanged(nameof(ArrowStartStyle));
                    NotifyPropertyChanged(nameof(MSArrowStartStyle));
                }, true);
            }
        }

        public MSPreset<LineEndType> MSArrowStartStyle
        {
            get
            {
                var arrowStartStyle = ArrowStartStyle;
                // LE_NOT_SET maps to null; any other value becomes a new preset with the
                // start-side image key.
                return arrowStartStyle != LineEndType.LE_NOT_SET ? ToStartLineEndPreset(arrowStartStyle) : null;
            }
            // Null is ignored, so clearing the selection in a bound control leaves the shape's
            // arrow style unchanged.
            set { if (value != null) ArrowStartStyle = value.Preset; }
        }

        public IEnumerable<MSPreset<LineEndType>> ArrowEndStyles
        {
            get { return LineEndTypes.Select(ToEndLineEndPreset); }
        }

        private MSPreset<LineEndType> ToEndLineEndPreset(LineEndType let)
        {
            return ToLineEndPreset(let, false);
        }

        public LineEndType ArrowEndStyle
        {
            // Mirrors ArrowStartStyle for the end of the line and falls back to LE_NOT_SET when
            // there is no editor.
            get { return IShapeEditor?.getLineArrowEndType() ?? LineEndType.LE_NOT_SET; }
            set
            {
                SetShapeFillProperty(() =>
                {
                    IShapeEditor.setLineArrowEndType(value);
                    NotifyPropertyChanged(nameof(ArrowEndStyle));
                    NotifyPropertyChanged(nameof(MSArrowEndStyle));
                }, true);
            }
        }

        public MSPreset<LineEndType> MSArrowEndStyle
        {
            get
            {
                var arrowEndStyle = ArrowEndStyle;
                return arrowEndStyle != LineEndType.LE_NOT_SET ? ToEndLineEndPreset(arrowEndStyle) : null;
            }
            // As with the start style, null is ignored rather than written to the shape.
            set { if (value != null) ArrowEndStyle = value.Preset; }
        }


        public IEnumerable<LineEndWidth> ArrowWidths
        {
            get
            {
                // No not-set entry is offered here; the nullable width properties below represent
                // it as null.
                return new[] { LineEndWidth.LEW_SMALL, LineEndWidth.LEW_MEDIUM, LineEndWidth.LEW_LARGE };
            }
        }

        public LineEndWidth? ArrowStartWidth
        {
            // With no editor, the fallback is -1 cast to LineEndWidth. Any value other than
            // LEW_NOT_SET is returned as is, while LEW_NOT_SET becomes null.
            get { return (LineEndWidth)(IShapeEditor?.getLineArrowStartWidth() ?? (LineEndWidth)(-1)) is var width && width != LineEndWidth.LEW_NOT_SET ? width : null; }
            set
            {
                // Null is written back as LEW_NOT_SET, which is the inverse of the getter's
                // mapping.
                SetShapeFillProperty(() => IShapeEditor.setLineArrowStartWidth(value ?? LineEndWidth.LEW_NOT_SET), true);
            }
        }
        public LineEndWidth? ArrowEndWidth
        {
            get { return (LineEndWidth)(IShapeEditor?.getLineArrowEndWidth() ?? (LineEndWidth)(-1)) is var width && width != LineEndWidth.LEW_NOT_SET ? width : null; }
            set
            {
                SetShapeFillProperty(() => IShapeEditor.setLineArrowEndWidth(value ?? LineEndWidth.LEW_NOT_SET), true);
            }

        }

        public IEnumerable<LineEndLength> ArrowLengths
        {
            get
            {
                return new[] { LineEndLength.LEL_SMALL, LineEndLength.LEL_MEDIUM, LineEndLength.LEL_LARGE };
            }
        }

        public LineEndLength? ArrowStartLength
        {
            // Uses the same mapping as the width getters: LEL_NOT_SET becomes null, and other
            // values, including the -1 fallback, pass through.
            get { return (LineEndLength)(IShapeEditor?.getLineArrowStartLength() ?? (LineEndLength)(-1)) is var length && length != LineEndLength.LEL_NOT_SET ? length : null; }
            set
            {
                // Null is written back as LEL_NOT_SET.
                SetShapeFillProperty(() => IShapeEditor.setLineArrowStartLength(value ?? LineEndLength.LEL_NOT_SET), true);
            }
        }
        public LineEndLength? ArrowEndLength
        {
            get { return (LineEndLength)(IShapeEditor?.getLineArrowEndLength() ?? (LineEndLength)(-1)) is var length && length != LineEndLength.LEL_NOT_SET ? length : null; }
            set
            {
                SetShapeFillProperty(() => IShapeEditor.setLineArrowEndLength(value ?? LineEndLength.LEL_NOT_SET), true);
            }
        }

        /// <summary>
        /// Pairs each end type with the base of its ribbon control id, covering the same six types
        /// as LineEndTypes in the same order.
        /// </summary>
        static readonly (LineEndType le, string snapCode)[] LineEnds =
        {
            (LineEndType.LE_NONE, "LineNone"),
            (LineEndType.LE_OVAL, "LineCircle"),
            (LineEndType.LE_DIAMOND, "LineDiamond"),
            (LineEndType.LE_ARROW, "LineOpenArrow"),
            (LineEndType.LE_TRIANGLE, "LineClosedArrow"),
            (LineEndType.LE_STEALTH, "LineStealth")
        };

        /// <summary>
        /// A single shared converter instance serves every generated menu item binding.
        /// </summary>
        private static readonly EqualityConverter EqualityConverter = new EqualityConverter();


        public IEnumerable<MenuItem> StartArrows
        {
            // Each enumeration creates new MenuItem objects, so every read yields distinct
            // controls.
            get { return LineEnds.Select(StartFromLineEnd); }
        }

        public IEnumerable<MenuItem> EndArrows
        {
            get { return LineEnds.Select(EndFromLineEnd); }
        }

        private static MenuItem StartFromLineEnd((LineEndType le, string snapCode) le)
        {
            // Start items get the "Left" id suffix, so LE_ARROW gives "LineOpenArrowLeft", and
            // they bind to ArrowStartStyle.
            return FromLineEnd(le, "Left", nameof(ArrowStartStyle));
        }

        private static MenuItem EndFromLineEnd((LineEndType le, string snapCode) le)
        {
            // End items use the bare id, for example "LineOpenArrow", and bind to ArrowEndStyle.
            return FromLineEnd(le, "", nameof(ArrowEndStyle));
        }

        private static MenuItem FromLineEnd((LineEndType le, string snapCode) le, string idSuffix, string getter)
        {
            var leTypeMenuItem = new MenuItem { IsCheckable = true };
            // The binding has no source, so it resolves the named property on the menu item's
            // DataContext. The converter receives this item's end type as its parameter. Two-way
            // mode lets checking the item write back through ArrowStartStyle or ArrowEndStyle.
            leTypeMenuItem.SetBinding(MenuItem.IsCheckedProperty, new Binding(getter)
            {
                    Converter = EqualityConverter, ConverterParameter = le.le, Mode = BindingMode.TwoWay
            });
            RibbonProperties.SetIconSize(leTypeMenuItem, IconSize.Small);
            // The control id is the snap code followed by the side suffix chosen by the caller.
            MiraLor.ResourceManagement.RibbonControl.SetId(leTypeMenuItem, le.snapCode + idSuffix);
            return leTypeMenuItem;
        }
    }
}

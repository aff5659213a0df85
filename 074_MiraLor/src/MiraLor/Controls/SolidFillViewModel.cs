/*
 * View model for the solid colour fill of the selected shapes. It reads and writes colour and
 * opacity through the base class fill wrappers, converting between editor colours and ColorItem.
 */
using System;
using System.Windows.Input;
using DocumentLibrary;
using QuareFen.Wpf.Controls;
using MiraLor.Utils;

namespace MiraLor.Controls
{
    public class SolidFillViewModel<T> : BaseShapePropertiesViewModel<T> where T : IShapeEditor
    {
        public SolidFillViewModel(IShapeGenericEdit<T> implementer) : base(implementer) { }

        public ColorItem FillColor
        {
            get => GetShapeFillSolidProperty(() => ToColorItem(IShapeEditor.getFillColor()));
            set
            {
                // A null colour skips the edit, but the notifications below still run. Choosing
                // AutomaticColor removes the fill instead of setting a colour.
                if (value != null)
                {
                    SetShapeFillSolidProperty(() =>
                    {
                        if (value.Equals(AutomaticColor))
                            IShapeEditor.removeFill();
                        else
                            IShapeEditor.setFillColor(ToDrawMLColor(value));
                    }, true);
                }

                // Raised after every set, so the colour, last-used colour and opacity bindings
                // read the editor again.
                NotifyPropertyChanged(nameof(FillColor));
                NotifyPropertyChanged(nameof(LastShapeFillColor));
                NotifyPropertyChanged(nameof(FillColorOpacity));
            }
        }

        public decimal? FillColorOpacity
        {
            get
            {
                // Reads null when the shapes differ in opacity. On write, null becomes 100, the
                // value is not committed, and FillColor is refreshed.
                if (!IShapeEditor.selectionHasSameFillColorOpacity()) return null;
                return (decimal)GetShapeFillSolidProperty(() => IShapeEditor.getFillColorOpacity());
            }
            set { SetShapeFillSolidProperty(() =>
            {
                IShapeEditor.setFillColorOpacity((uint)(value ?? 100));
                NotifyPropertyChanged(nameof(FillColor));
            }); }
        }

        public ColorItem LastShapeFillColor => ToColorItem(IShapeEditor.getLastFillColor());

        /// <summary>
        /// Both commands go through the FillColor setter, so they share its commit and its
        /// notifications.
        /// </summary>
        public ICommand SetLastShapeFillColorCmd => new DelegateCommand(_ => FillColor = LastShapeFillColor);

        public ICommand SetFillColorCmd => new TypedDelegateCommand<ColorItem>(arg => FillColor = arg);

        private R GetShapeFillSolidProperty<R>(Func<R> getter)
        {
            // Passes an array holding one default FillType value as the allowed fill types.
            return GetShapeFillProperty(getter, new FillType[1]);
        }

        private void SetShapeFillSolidProperty(Action setter, bool commit = false)
        {
            SetShapeFillProperty(setter, commit);
        }
    }
}

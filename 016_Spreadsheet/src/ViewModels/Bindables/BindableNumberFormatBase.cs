using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Bindables
{
    /// <summary>
    /// A number format as the number format page edits it: its kind (the categories), its decimals, its code (a code
    /// typed in is accepted when the engine reads it), and the kind's variations among which the format may be one; the
    /// preview is the active cell's value in the format. The number format ribbon's model is one, for the modeless page.
    /// </summary>
    public class BindableNumberFormatBase : INotifyPropertyChanged
    {
        private static readonly EFormatTypes[] CategoryTypes = (EFormatTypes[])Enum.GetValues(typeof(EFormatTypes));

        private NumberFormat numberFormat = NumberFormat.General();
        private int decimals = 2;
        private string code;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The format being edited; setting it shows its kind and code, and counts as a change.</summary>
        public NumberFormat NumberFormat
        {
            get => numberFormat;
            set
            {
                numberFormat = value;
                code = value?.FormatCode;
                IsCodeAccepted = true;
                IsModified = true;
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>The user changed the format since it was loaded.</summary>
        public bool IsModified { get; set; }

        /// <summary>The code typed in is one the engine reads.</summary>
        public bool IsCodeAccepted { get; private set; } = true;

        public IEnumerable<EFormatTypes> Categories => CategoryTypes;

        /// <summary>The format's kind; choosing one sets that kind's default format, at the decimals chosen.</summary>
        public EFormatTypes? SelectedCategory
        {
            get => numberFormat?.Type;
            set
            {
                if (value != null && value != numberFormat?.Type)
                    NumberFormat = NumberFormat.FromType(value.Value, decimals);
            }
        }

        public int Decimals
        {
            get => decimals;
            set
            {
                decimals = Math.Max(0, Math.Min(30, value));
                if (numberFormat != null && numberFormat.Type != EFormatTypes.eFormatCustom)
                    NumberFormat = NumberFormat.FromType(numberFormat.Type, decimals);
            }
        }

        /// <summary>The format's code; a typed code is the format when the engine reads it.</summary>
        public string Code
        {
            get => code;
            set
            {
                code = value;
                NumberFormat parsed = string.IsNullOrEmpty(value) ? null : NumberFormat.FromCode(value);
                IsCodeAccepted = parsed != null;
                if (parsed != null)
                {
                    numberFormat = parsed;
                    IsModified = true;
                }
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>The kind's formats at no to four decimals, which the format may be one of.</summary>
        public List<NumberFormat> Variations => numberFormat == null || numberFormat.Type == EFormatTypes.eFormatCustom
            ? new List<NumberFormat>()
            : Enumerable.Range(0, 5).Select(d => NumberFormat.FromType(numberFormat.Type, d)).ToList();

        /// <summary>The variation that the format is; null when it is none of them.</summary>
        public NumberFormat CurrentVariation
        {
            get => Variations.FirstOrDefault(v => v.FormatCode == numberFormat?.FormatCode);
            set
            {
                if (value != null)
                    NumberFormat = value;
            }
        }

        /// <summary>The active cell's value in the format.</summary>
        public string Preview => numberFormat == null ? string.Empty : ExcelLib.GetPreviewForNumberFormatAndActiveCell(numberFormat);

        /// <summary>No kind is chosen (a general format that its page shows as none).</summary>
        public void ClearCategory()
        {
            numberFormat = NumberFormat.General();
            OnPropertyChanged(string.Empty);
        }

        /// <summary>The page opens on the selection's format.</summary>
        public void Initialize(ExcelViewModel parent)
        {
            if (ExcelLib.GetSelectionFormat(out Format format) && format.NumberFormat != null)
            {
                NumberFormat = format.NumberFormat;
                IsModified = false;
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

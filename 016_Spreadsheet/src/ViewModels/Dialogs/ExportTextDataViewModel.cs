/*
 * Backs the text-export dialog: it holds the export options, builds a TextExportOptions from them
 * through Result, and keeps a preview of the exported text in step. The constructor takes its
 * default separators from the current culture, keeps only the encodings ExcelLib supports, sorts
 * them, picks UTF-8 and builds a first preview. The setters for encoding, column separator, text
 * qualifier, decimal separator and thousand separator each raise a change notification and then
 * rebuild the preview. Each rebuild reads Result, passes it to ExcelLib.GetPreviewData, and joins
 * the returned lines into PreviewText.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Dialogs
{
    class ExportTextDataViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the option lists shown in the dialog and converts between their display strings
        /// and the separator and line-ending values.
        /// </summary>
        private TextDataSeparators _separators = new TextDataSeparators();

        private string _decimalSeparator;
        private string _thousandSeparator;
        private string _eol;
        private EncodingInfo _selectedEncoding;
        private string _columnSeparator;
        private string _textQualifier = "\"";
        private string _previewText;
        private EncodingInfo[] _encodings;

        [DllImport("Kernel32")]
        static extern bool IsValidCodePage(uint codePage);

        /// <summary>
        /// The option lists below pass _separators' lists straight through, so the combo boxes and
        /// the conversions in Result use the same strings.
        /// </summary>
        public List<string> ThousandSeparators => _separators.ThousandSeparators;

        public List<string> DecimalSeparators => _separators.DecimalSeparators;

        public List<string> ColumnSeparators => _separators.ColumnSeparators;

        public List<string> TextQualifiers => _separators.TextQualifiers;

        public List<string> EOLs => _separators.EOLs;

        public ExportTextDataViewModel()
        {
            _decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            _thousandSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
            // An empty or null list separator is copied unchanged; otherwise only its first
            // character is turned into _separators' string form.
            if (!string.IsNullOrEmpty(CultureInfo.CurrentCulture.TextInfo.ListSeparator))
                _columnSeparator = _separators.SeparatorCharToString(CultureInfo.CurrentCulture.TextInfo.ListSeparator[0]);
            else
                _columnSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

            // Registers the code-page provider so that legacy code-page encodings are available
            // alongside the built-in ones.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            _encodings = Encoding.GetEncodings();
            _encodings = _encodings.Where(enc => ExcelLib.SupportsEncoding(enc.Name)).ToArray();
            Array.Sort(_encodings, new EncodingComparer());
            // Matches case-insensitively; if ExcelLib does not support UTF-8, no encoding is
            // selected and Result's Encoding is null.
            _selectedEncoding = _encodings.FirstOrDefault(enc => string.Compare(enc.Name, "utf-8", true) == 0);
            _eol = _separators.EOLs[0];
            _textQualifier = "\"";

            // Runs last, after every field is set, because UpdatePreview reads all of them through
            // Result.
            UpdatePreview();
        }

        public EncodingInfo[] Encodings => _encodings;

        /// <summary>
        /// Unlike the other option setters, this one raises a notification but does not rebuild the
        /// preview.
        /// </summary>
        public string EOL
        {
            get
            {
                return _eol;
            }

            set
            {
                if (value != _eol)
                {
                    _eol = value;
                    RaisePropertyChanged();
                }
            }
        }

        public EncodingInfo SelectedEncoding
        {
            get
            {
                return _selectedEncoding;
            }

            set
            {
                if (value != _selectedEncoding)
                {
                    _selectedEncoding = value;
                    RaisePropertyChanged();
                    UpdatePreview();
                }
            }
        }

        public string ColumnSeparator
        {
            get
            {
                return _columnSeparator;
            }

            set
            {
                if (value != _columnSeparator)
                {
                    _columnSeparator = value;
                    RaisePropertyChanged();
                    UpdatePreview();
                }
            }
        }

        public string TextQualifier
        {
            get
            {
                return _textQualifier;
            }

            set
            {
                if (value != _textQualifier)
                {
                    _textQualifier = value;
                    RaisePropertyChanged();
                    UpdatePreview();
                }
            }
        }

        public string DecimalSeparator
        {
            get
            {
                return _decimalSeparator;
            }

            set
            {
                if (value != _decimalSeparator)
                {
                    _decimalSeparator = value;
                    RaisePropertyChanged();
                    UpdatePreview();
                }
            }
        }

        public string ThousandSeparator
        {
            get
            {
                return _thousandSeparator;
            }

            set
            {
                if (value != _thousandSeparator)
                {
                    _thousandSeparator = value;
                    RaisePropertyChanged();
                    UpdatePreview();
                }
            }
        }        

        public string PreviewText
        {
            get
            {
                return _previewText;
            }
            set
            {
                if (value != _previewText)
                {
                    _previewText = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Builds a new options object on every read; UpdatePreview also uses it, so the preview
        /// and the export see the same conversions.
        /// </summary>
        public TextExportOptions Result
        {
            get
            {
                var options = new TextExportOptions();
                options.ColumnsSeparator = _separators.StringToSeparator(_columnSeparator);
                options.DecimalSeparator = _decimalSeparator;
                options.Eol = _separators.StringToLineEnding(_eol);
                options.ThousandsSeparator = _thousandSeparator;
                options.TextQualifier = _textQualifier;

                // Encoding.Unicode is little-endian UTF-16, and its web name "utf-16" is sent as
                // "UTF-16LE"; any other name, such as "utf-8", is passed on as it stands.
                if (_selectedEncoding?.Name == Encoding.Unicode.WebName)
                    options.Encoding = "UTF-16LE";
                else
                    options.Encoding = _selectedEncoding?.Name;
                return options;
            }
        }

        private void UpdatePreview()
        {
            var options = Result;

            // Passes 1 and 50 along with the options; the returned preview lines come back in
            // options.ExportPreview.
            ExcelLib.GetPreviewData(1, 50, options);

            var text = string.Empty;

            // Each line gets a trailing "\n", so two lines "a;b" and "c;d" become "a;b\nc;d\n",
            // and an empty preview gives an empty string.
            foreach (var line in options.ExportPreview)
            {
                text += line;
                text += "\n";
            }

            PreviewText = text;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name of the calling property, so setters can call this
        /// with no argument.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}

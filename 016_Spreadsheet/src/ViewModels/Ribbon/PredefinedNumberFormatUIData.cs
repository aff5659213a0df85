using System;
using System.ComponentModel;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Ribbon
{
    /// <summary>
    /// A view model for a combo box display item (fixed number formats).
    /// </summary>
    public class PredefinedNumberFormatUIData : INotifyPropertyChanged
    {
        #region public properties

        internal ExcelLibInterop.NumberFormat NumberFormat
        {
            get { return _numberFormat; }
            set
             {
                if (value != _numberFormat)
                {
                    _numberFormat = value;
                    RaisePropertyChanged("NumberFormat");
                }
            }
        }

        bool _updateFromModel = false;
        
        /// <summary>
        /// A flag that tells the UI data that the library number format has changed. The Preview
        /// property will take when the preview should be updated, so that we don't compute it
        /// when it's not needed
        /// </summary>
        internal bool ShouldUpdateFromModel
        {
            get { return _updateFromModel; }
            // Raises Preview rather than this flag. Setting it to true makes bound views read
            // Preview again, and that read queries the library.
            set
            {
                if (value != _updateFromModel)
                {
                    _updateFromModel = value;
                    RaisePropertyChanged("Preview");
                }
            }
        }

        #endregion

        /// <summary>
        /// Cleared only by the one-argument constructor.
        /// </summary>
        bool _hasToStringImpl = true;

        #region constructor

        /// <summary>
        /// The preview text is stored as given and kept until the flag asks the library for a new
        /// one.
        /// </summary>
        internal PredefinedNumberFormatUIData(string _displayText_id, string preview, ExcelLibInterop.NumberFormat fmt, bool separator = false)
        {
            _displayText = _displayText_id;
            _previewText = preview;
            _isSeparator = separator;
            _numberFormat = fmt;
        }

        /// <summary>
        /// Builds a custom item used to indicate an item
        /// that signals the call back so that the UI can
        /// generate a list of custom formats
        /// </summary>
        /// <param name="_displayText_id"></param>
        internal PredefinedNumberFormatUIData(string _displayText_id)
        {
            _displayText = _displayText_id;
            _previewText = null;
            _isSeparator = false;
            // Items built here have no number format, so Preview never queries the library and
            // ToString returns null.
            _hasToStringImpl = false;
        }
        #endregion

        #region private members and properties

        private string _displayText;
        private bool _isSeparator;
        private string _previewText;
        private ExcelLibInterop.NumberFormat _numberFormat;
        #endregion
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Public event triggered when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region public properties

        /// <summary>
        /// Gets a boolean indicating whether or not this data
        /// item is a separator / blank item.
        /// </summary>
        public bool IsSeparator
        {
            get { return _isSeparator; }
            internal set
            {
                if (value != _isSeparator)
                {
                    _isSeparator = value;
                    RaisePropertyChanged("IsSeparator");
                }
            }
        }

        /// <summary>
        /// Gets or sets the text that should show up in the combo box for this item
        /// </summary>
        public string DisplayText
        {
            get { return _displayText; }
            internal set
            {
                if (value != _displayText)
                {
                    _displayText = value;
                    RaisePropertyChanged("DisplayText");
                }
            }
        }

        /// <summary>
        /// Gets or sets the text that represents the preview of this format
        /// </summary>
        public string Preview
        {
            get {
                // There will be cases when we don't take the updated number format from the model with every
                // manipulation of the number format to the current cell. In those cases (e.g. when the number format
                // is changed from using the user-defined number formats dialog page) we mark this variable as false,
                // then we set it to true only when we need the preview of this number format, and then we query the
                // library for a new one.
                if (ShouldUpdateFromModel)
                {
                    // With no number format, the flag is still cleared and the stored text is
                    // returned.
                    if (_numberFormat != null)
                    {
                        _previewText = ExcelLib.GetPreviewForNumberFormatAndActiveCell(_numberFormat);
                    }

                    // Clears the field directly. Using the setter would raise another Preview
                    // notification from inside this getter.
                    _updateFromModel = false;
                }

                return _previewText;
            }
            internal set
            {
                // Only an actual change raises the notification.
                if (value != _previewText)
                {
                    _previewText = value;
                    RaisePropertyChanged("Preview");
                }
            }
        }
        #endregion

        #region Object Member Overrides

        /// <summary>
        /// Overrides the to string method, used to get the display text.
        /// </summary>
        /// <returns>The display text of this item or null otherwise</returns>
        public override string ToString()
        {
            // Returns null for items built by the one-argument constructor.
            return (_hasToStringImpl == true) ? _displayText : null;
        }
        #endregion

        #region IPropertyChanged Members

        /// <summary>
        /// Raises a property changed event.
        /// </summary>
        /// <param name="name">The name of the property that was modified</param>
        private void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}

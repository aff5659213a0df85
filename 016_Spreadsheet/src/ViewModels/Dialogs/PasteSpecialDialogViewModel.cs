/*
 * Holds the choices of a paste-special dialog in one ExcelLibInterop.PasteOptions object: a single
 * component that says which part of the copied cells to paste, plus separate skip-blanks and
 * transpose flags. Each component property reads true only when the stored component equals its
 * own enum value, so at most one of them is true at a time and they behave like a radio group. Any
 * setter that makes a change writes into the shared options and then raises change notifications
 * for all eleven bool properties, so the control that was true before is refreshed to false.
 */
using ExcelLibInterop;
using System.ComponentModel;
using OfficeSuite.Localization.Resources;

namespace Spreadsheet.ViewModels.Dialogs
{
    class PasteSpecialDialogViewModel : INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts with every component selected, so All reads true at first and every other
        /// component property reads false.
        /// </summary>
        ExcelLibInterop.PasteOptions options = new ExcelLibInterop.PasteOptions(ExcelLibInterop.EDocComponent.DOC_COMPONENT_ALL);

        /// <summary>
        /// Replacing the object raises no notifications, so bound controls show its state only
        /// after the next call to UpdateAllProperties.
        /// </summary>
        internal ExcelLibInterop.PasteOptions Options
        {
            get { return options; }
            set { options = value; }
        }

        /// <summary>
        /// Example: Formulas is true and the user picks All; component becomes DOC_COMPONENT_ALL,
        /// All now reads true and Formulas false, and the notifications for both let their controls
        /// redraw.
        /// </summary>
        public bool All
        {
            get { return Options.component == ExcelLibInterop.EDocComponent.DOC_COMPONENT_ALL; }
            set
            {
                // Comparing with the current value first keeps a binding that writes back an
                // unchanged value from raising eleven notifications.
                if (All != value)
                {
                    Options.component = ExcelLibInterop.EDocComponent.DOC_COMPONENT_ALL;
                    UpdateAllProperties();
                }
            }
        }

        public bool Formulas
        {
            get { return Options.component == ExcelLibInterop.EDocComponent.DOC_COMPONENT_FORMULA; }
            set
            {
                if (Formulas != value)
                {
                    Options.component = ExcelLibInterop.EDocComponent.DOC_COMPONENT_FORMULA;
                    UpdateAllProperties();
                }
            }
        }

        public bool Values
        {
            get { return Options.component == ExcelLibInterop.EDocComponent.DOC_COMPONENT_VALUE; }
            set
            {
                if (Values != value)
                {
                    Options.component = ExcelLibInterop.EDocComponent.DOC_COMPONENT_VALUE;
                    UpdateAllProperties();
                }
            }
        }

        public bool Formats
        {
            get { return Options.component == ExcelLibInterop.EDocComponent.DOC_COMPONENT_FORMAT; }
            set
            {
                if (Formats != value)
                {
                    Options.component = ExcelLibInterop.EDocComponent.DOC_COMPONENT_FORMAT;
                    UpdateAllProperties();
                }
            }
        }

        public bool Comments
        {
            get { return Options.component == ExcelLibInterop.EDocComponent.DOC_COMPONENT_COMMENT; }
            set
            {
                if (Comments != value)
                {
                    Options.component = ExcelLibInterop.EDocComponent.DOC_COMPONENT_COMMENT;
                    UpdateAllProperties();
                }
            }
        }

        public bool Validations
        {
            get { return Options.component == ExcelLibInterop.EDocComponent.DOC_COMPONENT_VALIDATION; }
            set
            {
                if (Validations != value)
                {
                    Options.component = ExcelLibInterop.EDocComponent.DOC_COMPONENT_VALIDATION;
                    UpdateAllProperties();
                }
            }
        }

        public bool ColumnWidths
        {
            get { return Options.component == ExcelLibInterop.EDocComponent.DOC_COMPONENT_COLUMN_WIDTH; }
            set
            {
                if (ColumnWidths != value)
                {
                    Options.component = ExcelLibInterop.EDocComponent.DOC_COMPONENT_COLUMN_WIDTH;
                    UpdateAllProperties();
                }
            }
        }

        /// <summary>
        /// Selects the component that pairs formulas with number formats; the property name is
        /// spelled this way in the notification list as well, and the two must stay the same.
        /// </summary>
        public bool FormualsAndNF
        {
            get { return Options.component == ExcelLibInterop.EDocComponent.DOC_COMPONENTS_FORMULA_AND_NUMBER_FORMAT; }
            set
            {
                if (FormualsAndNF != value)
                {
                    Options.component = ExcelLibInterop.EDocComponent.DOC_COMPONENTS_FORMULA_AND_NUMBER_FORMAT;
                    UpdateAllProperties();
                }
            }
        }

        public bool ValuesAndNF
        {
            get { return Options.component == ExcelLibInterop.EDocComponent.DOC_COMPONENTS_VALUE_AND_NUMBER_FORMAT; }
            set
            {
                if (ValuesAndNF != value)
                {
                    Options.component = ExcelLibInterop.EDocComponent.DOC_COMPONENTS_VALUE_AND_NUMBER_FORMAT;
                    UpdateAllProperties();
                }
            }
        }

        /// <summary>
        /// Skip-blanks is stored apart from the component, so it can be combined with any of the
        /// component choices.
        /// </summary>
        public bool SkipBlanks
        {
            get { return Options.skipBlanks; }
            set
            {
                if (SkipBlanks != value)
                {
                    Options.skipBlanks = value;
                    UpdateAllProperties();
                }
            }
        }

        public bool Transpose
        {
            get { return Options.transpose; }
            set
            {
                if (Transpose != value)
                {
                    Options.transpose = value;
                    UpdateAllProperties();
                }
            }
        }

        /// <summary>
        /// All eleven names are raised, not just the one that changed, because a new component
        /// changes the value of the property that was true before.
        /// </summary>
        void UpdateAllProperties()
        {
            RaisePropertyChanged("All");
            RaisePropertyChanged("Formulas");
            RaisePropertyChanged("Values");
            RaisePropertyChanged("Formats");
            RaisePropertyChanged("Comments");
            RaisePropertyChanged("FormualsAndNF");
            RaisePropertyChanged("ValuesAndNF");
            RaisePropertyChanged("Validations");
            RaisePropertyChanged("ColumnWidths");
            RaisePropertyChanged("SkipBlanks");
            RaisePropertyChanged("Transpose");
        }

        /// <summary>
        /// The null-conditional call makes raising an event with no subscribers do nothing.
        /// </summary>
        private void RaisePropertyChanged(string property_name)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(property_name));
        }
    }
}

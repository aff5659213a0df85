/*
 * Backs the form field properties dialog. Init loads one WidgetEditView into backing fields,
 * chooses an options view model and title by widget type, and wires up an actions editor. After
 * that, each setter that sees a real change writes the value to the view and calls SaveChanges,
 * which commits the view and then calls PushState on the active document. Colours use NoColor as a
 * marker for a null view colour, and line width and font size are exposed as strings from fixed
 * option lists. Visibility is translated to and from the Hidden, NoView and Print annotation
 * flags, and font name, size and colour are written together as one RichTextStyle.
 */
using System;

using PDF;
using PDF.Controls.Annotations;
using System.Collections.Generic;
using PDFCommon;
using PDFCommon.Bookmarks.ViewModels;
using System.Windows.Input;
using System.Collections.ObjectModel;
using OfficeSuite.Localization;

using System.Windows.Media;
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.ViewModels
{
    /// <summary>
    /// Setters, FontColorLabel and IsFontPickerAvailable all go through editView, so Init must run
    /// before the dialog binds to them.
    /// </summary>
    public class WidgetPropertiesViewModel : DialogAware
    {
        private WidgetEditView editView;

        #region Fields
        
        /// <summary>
        /// Marker for "no colour": Init turns a null view colour into it, and the colour setters
        /// turn it back into null. Its alpha of 254 keeps it unequal to opaque white, so picking
        /// white still stores a real colour.
        /// </summary>
        public Color NoColor { get; } = Color.FromArgb(254, 255, 255, 255);
        public Color AutomaticColor { get; } = Colors.Black;

        /// <summary>
        /// "Auto" is not numeric, so ParseFontSize turns it into 0, and Init shows a stored size of
        /// 0 as "Auto".
        /// </summary>
        private List<string> fontSizes = new()
        {
            "Auto",
            "8",
            "9",
            "10",
            "11",
            "12",
            "14",
            "16",
            "18",
            "20",
            "22",
            "24",
            "26",
            "28",
            "36",
            "48",
            "72",

        };
        private FormFieldVisibility visibility;
        private string name;
        private string tooltip;
        private bool readOnly;
        private bool required;
        private bool locked;
        private bool isEditAllowed;
        private double lineWidth;
        private LineStyle lineStyle;
        private Color borderColor;
        private Color fillColor;
        private string fontName;
        private string fontSize;
        private Color fontColor;
        private RichTextStyle textStyle;
        private bool isEditEnabled;
        private string optionsTabText;
        private WidgetOptionsBase optionsViewModel;
        #endregion
        #region Constructor

        /// <summary>
        /// Builds the font list with recent fonts first, then the regular fonts. The options tab
        /// caption set here is replaced for signature widgets.
        /// </summary>
        public WidgetPropertiesViewModel()
        {
            FillColorCommand = new MiraLor.DelegateCommand(ExecuteFillColor);

            ThemeFontsVM = new ObservableCollection<MiraLor.FontListItemViewModel>();
            //Theme Fonts
            foreach (var item in MiraLor.RecentFontsViewModel.RecentFonts)
            {
                ThemeFontsVM.Add(item as MiraLor.FontListItemViewModel);
            }

            //Regular Fonts
            ThemeFontsVM.AddRange(MiraLor.RegularFontsViewModel.RegularFonts);

            OptionsTabText = LocalizersRegistry.Localize("FieldPropertiesOptionsTab"); //"Options";
        }

        

        public string OptionsTabText
        {
            get
            {
                return optionsTabText;
            }
            set
            {
                SetProperty(ref optionsTabText, value);
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Assigns backing fields rather than properties, so loading does not write to the view or
        /// save.
        /// </summary>
        public void Init(WidgetEditView editView)
        {
            this.editView = editView;
            // Read once here; it only feeds IsEditAllowed and the Locked getter.
            isEditAllowed = editView.IsEditAllowed;
            IsEditEnabled = true;

            name = editView.PartialName;
            tooltip = editView.AlternateName;
            locked = editView.IsWidgetLocked;
            lineWidth = editView.BorderWidth; 
            // Clamps the width to the 0.5 to 2 range the dialog offers, e.g. 3 becomes 2 and 0
            // becomes 0.5. A width in between such as 1.5 keeps its value here, but the LineWidth
            // getter shows it as "1".
            if (lineWidth < 0.5) 
            {
                lineWidth = 0.5;
            }
            if (lineWidth > 2.0) 
            {
                lineWidth = 2.0;
            }
            lineStyle = ReadLineStyle(editView.BorderStyle);
            fillColor = editView.BackgroundColor ?? NoColor;
            borderColor = editView.BorderColor ?? NoColor;
            visibility = GetVisibility(editView.Flags);
            readOnly = editView.IsFieldReadOnly;
            required = editView.IsRequired;

            // Defaults used when the view has no default style.
            fontName = "Arial";
            fontSize = "Auto";
            fontColor = Colors.Black;
            textStyle = editView.DefaultStyle;
            if (textStyle != null) 
            {
                fontName = textStyle.FontFamily;
                // A stored size of 0 shows as "Auto". Other sizes are rounded to one decimal and
                // shown without a fraction when whole. Example: 12.0 gives "12", and 10.46 rounds
                // to 10.5, shown as "10.5".
                if (textStyle.FontSize == 0)
                {
                    fontSize = "Auto";
                }
                else 
                {
                    var size = Math.Round(textStyle.FontSize, 1);
                    var sizeAsInt = (int)size;
                    if (size == sizeAsInt)
                    {
                        fontSize = sizeAsInt.ToString();
                    }
                    else 
                    {
                        fontSize = size.ToString();
                    }
                }
                fontColor = RgbToColor(textStyle.Color);
            }

            // The checks run in this order and the first match wins. A widget matching none gets
            // the generic title and no options view model.
            if (editView.IsRadioButton)
            {
                OptionsViewModel = new WidgetOptionsRadioButtonViewModel(editView);
                Title = LocalizersRegistry.Localize("RadioButtonPropertiesTitle"); //"Radio Button Properties";
            }
            else if (editView.IsCheckBox)
            {
                OptionsViewModel = new WidgetOptionsCheckboxViewModel(editView);
                Title = LocalizersRegistry.Localize("CheckBoxPropertiesTitle"); // "Checkbox Properties";
            }
            else if (editView.IsText) 
            {
                OptionsViewModel = new WidgetOptionsTextFieldViewModel(editView);
                Title = LocalizersRegistry.Localize("TextFieldPropertiesTitle"); //"Text Field Properties";
            }
            else if (editView.IsPushButton)
            {
                OptionsViewModel = new WidgetOptionsPushButtonViewModel(editView);
                Title = LocalizersRegistry.Localize("PushButtonPropertiesTitle");//"Push Button Properties";
            }
            else if (editView.IsListbox) 
            {
                OptionsViewModel = new WidgetOptionsListboxViewModel(editView);
                Title = LocalizersRegistry.Localize("ListboxPropertiesTitle"); //"List Box Properties";
            }
            else if (editView.IsDropdown)
            {
                OptionsViewModel = new WidgetOptionsDropdownViewModel(editView);
                Title = LocalizersRegistry.Localize("DropdownPropertiesTitle"); // "Combo Box Properties";
            }
            else if(editView.IsSignatureWidget)
            {
                OptionsTabText = LocalizersRegistry.Localize("SignatureFieldPropertiesOptionsTab");
                OptionsViewModel = new WidgetOptionsSignatureViewModel(editView);
                Title = LocalizersRegistry.Localize("SignaturePropertiesTitle");
            }
            else 
            {
                Title = LocalizersRegistry.Localize("FormFieldPropertiesTitle");
            }

            // Each options view model is constructed first and then loads its own state from the
            // view.
            if (OptionsViewModel != null) 
            {
                OptionsViewModel.Init();
            }

            // The actions editor starts from the view's current action and the active document.
            // Its Changed event writes edits back.
            ActionsViewModel = new ActionsControlViewModel(editView.Action, PDFApplication.ActivePdfDocumentViewModel.Document.Document);
            ActionsViewModel.Changed += ActionsViewModel_Changed;
        }

        /// <summary>
        /// Maps the annotation flags to one dialog choice. Hidden wins over everything, and NoView
        /// without Print also counts as Hidden. Print alone gives Visible, a missing Print
        /// otherwise gives VisibleButDoesntPrint, and NoView with Print gives HiddenButPrintable.
        /// Example: flags with neither Print nor NoView give VisibleButDoesntPrint.
        /// </summary>
        private FormFieldVisibility GetVisibility(AnnotationFlags flags)
        {
            FormFieldVisibility visibility;
            bool isHidden = flags.HasFlag(AnnotationFlags.Hidden);
            bool isPrint = flags.HasFlag(AnnotationFlags.Print);
            bool noView = flags.HasFlag(AnnotationFlags.NoView);

            if (isHidden || (!isPrint && noView)) 
            {
                visibility = FormFieldVisibility.Hidden;
            }
            else if (!isHidden && !noView && isPrint)
            {
                visibility = FormFieldVisibility.Visible;
            }
            else if (!isPrint)
            {
                visibility = FormFieldVisibility.VisibleButDoesntPrint;
            }
            else
            {
                visibility = FormFieldVisibility.HiddenButPrintable;
            }
            return visibility;
        }

        private void ActionsViewModel_Changed(object sender, EventArgs e)
        {
            var sequence = ActionsViewModel.ActionSequence;
            // An empty action sequence removes the field action rather than storing an empty
            // composite. The change is then saved like any other property edit.
            if (sequence == null || sequence.Count() == 0)
            {
                editView.Action = null;
            }
            else 
            {
                editView.Action = sequence.CreateCompositeAction(PDFApplication.ActivePdfDocumentViewModel.Document.Document);
            }
            SaveChanges();
        }

        #endregion
        #region Properties


        public List<string> FontSizes
        {
            get
            {
                return fontSizes;
            }
        }

        /// <summary>
        /// Only R, G and B are read, so the resulting colour is always opaque.
        /// </summary>
        private Color RgbToColor(Rgb rgb)
        {
            return Color.FromRgb(rgb.R, rgb.G, rgb.B);
        }

        #endregion
        #region Commands
        public ICommand CloseCommand
        {
            get;
        }

        public ICommand FillColorCommand
        {
            get;
        }

        private void ExecuteFillColor(object color)
        {
            // The command parameter is unboxed as a Color; any other type makes the cast fail.
            FillColor = (Color)color;
        }

        public ObservableCollection<MiraLor.FontListItemViewModel> ThemeFontsVM
        {
            get;
        }

        /// <summary>
        /// Stays null when Init found no matching widget type.
        /// </summary>
        public WidgetOptionsBase OptionsViewModel
        {
            get
            {
                return optionsViewModel;
            }
            set
            {
                SetProperty(ref optionsViewModel, value);
            }
        }

        public ActionsControlViewModel ActionsViewModel
        {
            get;
            private set;
        }

        public bool IsEditEnabled
        {
            get => isEditEnabled;
            set
            {
                SetProperty(ref isEditEnabled, value);
            }
        }

        public string Name
        {
            get => name;
            set
            {
                if (SetProperty(ref name, value)) 
                {
                    editView.PartialName = value;
                    SaveChanges();
                }
            }
        }

        public string Tooltip
        {
            get => tooltip;
            set
            {
                if (SetProperty(ref tooltip, value)) 
                {
                    editView.AlternateName = value;
                    SaveChanges(); 
                }
            }
        }

        public bool ReadOnly
        {
            get => readOnly;
            set
            {
                if (SetProperty(ref readOnly, value)) 
                {
                    editView.IsFieldReadOnly = value;
                    SaveChanges();
                }
            }
        }
        public bool IsEditAllowed
        {
            get => isEditAllowed;
        }
        public bool Required
        {
            get => required;
            set
            {
                if (SetProperty(ref required, value)) 
                {
                    editView.IsRequired = value;
                    SaveChanges();
                }
            }
        }

        public bool Locked
        {
            // Reads as locked whenever editing is not allowed, whatever the stored value is.
            get => locked || !isEditAllowed;
            set
            {
                if (SetProperty(ref locked, value)) 
                {
                    editView.IsWidgetLocked = value;
                    SaveChanges();
                }
            }
        }

        public FormFieldVisibility Visibility
        {
            get => visibility;
            set
            {
                if (SetProperty(ref visibility, value)) 
                {
                    // Starts from the current flags, so bits other than Hidden, NoView and Print
                    // are kept.
                    var flags = editView.Flags;
                    switch (value)
                    {
                        case FormFieldVisibility.Visible:
                            flags &= ~AnnotationFlags.Hidden;
                            flags &= ~AnnotationFlags.NoView;
                            flags |= AnnotationFlags.Print;
                            break;
                        // Sets only the Hidden bit, clearing NoView and Print; GetVisibility reads
                        // this back as Hidden.
                        case FormFieldVisibility.Hidden:
                            flags |= AnnotationFlags.Hidden;
                            flags &= ~AnnotationFlags.NoView;
                            flags &= ~AnnotationFlags.Print;
                            break;
                        // NoView with Print means not shown on screen but printed, which
                        // GetVisibility maps back to HiddenButPrintable.
                        case FormFieldVisibility.HiddenButPrintable:
                            flags &= ~AnnotationFlags.Hidden;
                            flags |= AnnotationFlags.NoView;
                            flags |= AnnotationFlags.Print;
                            break;
                        case FormFieldVisibility.VisibleButDoesntPrint:
                            flags &= ~AnnotationFlags.Hidden;
                            flags &= ~AnnotationFlags.NoView;
                            flags &= ~AnnotationFlags.Print;
                            break;
                    }
                    // Compares with the view's flags, so an unchanged flag set is neither written
                    // nor saved.
                    if (flags != editView.Flags)
                    {
                        editView.Flags = flags;
                        SaveChanges();
                    }
                }
            }
        }

        public IEnumerable<FormFieldVisibility> VisibilityOptions => new[] {
            FormFieldVisibility.Visible,
            FormFieldVisibility.Hidden,
            FormFieldVisibility.VisibleButDoesntPrint,
            FormFieldVisibility.HiddenButPrintable,
        };

        /// <summary>
        /// Shows the view width as one of three strings. Only exact 0.5 and 2 get their own text,
        /// and every other width reads as "1".
        /// </summary>
        public string LineWidth
        {
            get
            {
                if (lineWidth == 0.5) 
                {
                    return "0.5";
                }

                if (lineWidth == 2.0) 
                {
                    return "2";
                }

                return "1";
            }
            set
            {
                // Any string other than "0.5" or "2" is taken as width 1.
                var newLineWidth = value == "0.5" ? 0.5 : value == "2" ? 2.0 : 1;

                if (SetProperty(ref lineWidth, newLineWidth))
                {
                    editView.BorderWidth = newLineWidth;
                    SaveChanges();
                }
            }
        }

        public IEnumerable<string> LineWidthOptions => new[] { "0.5", "1", "2" };

        public LineStyle LineStyle
        {
            get => lineStyle;
            set
            {
                if (SetProperty(ref lineStyle, value))
                {
                    // SetLineStyle writes the matching border style to the view; LineStyle.None
                    // leaves it unchanged.
                    SetLineStyle();
                    SaveChanges();
                }
            }
        }

        public IEnumerable<LineStyle> LineStyleOptions => new[] { LineStyle.Solid, LineStyle.Dashed, LineStyle.Bevelled, LineStyle.Inset, LineStyle.Underlined };

        public Color BorderColor
        {
            get => borderColor;
            set
            {
                if (SetProperty(ref borderColor, value)) 
                {
                    // NoColor clears the view colour instead of storing the marker.
                    if (value == NoColor)
                    {
                        editView.BorderColor = null;
                    }
                    else 
                    {
                        editView.BorderColor = value;
                    }
                    SaveChanges();

                }
            }
        }

        public Color FillColor
        {
            get => fillColor;
            set
            {
                if (SetProperty(ref fillColor, value))
                {
                    if (value == NoColor)
                    {
                        editView.BackgroundColor = null;
                    }
                    else
                    {
                        editView.BackgroundColor = value;
                    }
                    SaveChanges();
                }
            }
        }

        public Color FontColor
        {
            get => fontColor;
            set
            {
                if (SetProperty(ref fontColor, value)) 
                {
                    // Writes the style only when there is none yet or the new colour differs from
                    // the style's colour.
                    if (textStyle == null || RgbToColor(textStyle.Color) != value) 
                    {
                        SaveTextStyle();
                        SaveChanges();
                    }
                }
            }
        }

        public string FontColorLabel
        {
            get
            {
                // Radio buttons and check boxes get the tick label instead of the font label.
                if (editView.IsRadioButton || editView.IsCheckBox)
                {
                    return LocalizersRegistry.Localize("TickColorLabel");
                }
                return LocalizersRegistry.Localize("FontColorLabel");
            }
        }

        public bool IsFontPickerAvailable
        {
            get
            {
                // Font options apply to text, push button, combo and list widgets.
                return editView.IsText || editView.IsPushButton || editView.IsComboWidget || editView.IsListWidget;
            }
        }

        public string FontName
        {
            get => fontName;
            set
            {
                if (SetProperty(ref fontName, value)) 
                {
                    // Font name, size and colour are always written together through
                    // SaveTextStyle.
                    SaveTextStyle();
                    SaveChanges();
                }
            }
        }

        public string FontSize
        {
            get => fontSize;
            set
            {
                if (SetProperty(ref fontSize, value)) 
                {
                    SaveTextStyle();
                    SaveChanges();
                }
            }
        }


        #endregion

        /// <summary>
        /// Commits the view first, then calls PushState on the active document, once for each saved
        /// property change.
        /// </summary>
        private void SaveChanges()
        {
            editView.SaveChanges();
            PDFApplication.ActivePdfDocumentViewModel.Document.Document.PushState();
        }

        /// <summary>
        /// Creates a style if the view had none, fills all three font values from the current
        /// properties, and assigns the style to the view's DefaultStyle.
        /// </summary>
        private void SaveTextStyle()
        {
            if (textStyle == null) 
            {
                textStyle = new RichTextStyle();
            }
            textStyle.FontFamily = FontName;
            textStyle.FontSize = ParseFontSize(FontSize);
            textStyle.Color = new Rgb(FontColor.R, FontColor.G, FontColor.B);
            editView.DefaultStyle = textStyle;
        }

        /// <summary>
        /// Non-numeric text gives 0. Numbers are rounded to one decimal, e.g. "10.46" gives 10.5.
        /// </summary>
        private double ParseFontSize(string fontSize)
        {
            double value; 
            if (!Double.TryParse(fontSize, out value)) 
            {
                return 0;
            }
            return Math.Round(value, 1);
        }

        /// <summary>
        /// Maps the dialog style to the view's border style. None, and any value not listed, leave
        /// the border style as it is.
        /// </summary>
        private void SetLineStyle()
        {
            switch (LineStyle)
            {
                case LineStyle.Solid:
                    editView.BorderStyle = AnnotationBorderStyle.Solid;
                    break;
                case LineStyle.Underlined:
                    editView.BorderStyle = AnnotationBorderStyle.Underline;
                    break;
                case LineStyle.Dashed:
                    editView.BorderStyle = AnnotationBorderStyle.Dashed;
                    break;
                case LineStyle.Bevelled:
                    editView.BorderStyle = AnnotationBorderStyle.Beveled;
                    break;
                case LineStyle.Inset:
                    editView.BorderStyle = AnnotationBorderStyle.Inset;
                    break;
                case LineStyle.None:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Inverse of SetLineStyle; any view style not listed reads as LineStyle.None.
        /// </summary>
        private LineStyle ReadLineStyle(AnnotationBorderStyle borderStyle)
        {
            switch (borderStyle)
            {
                case AnnotationBorderStyle.Solid:
                    return LineStyle.Solid;
                case AnnotationBorderStyle.Inset:
                    return LineStyle.Inset;
                case AnnotationBorderStyle.Dashed:
                    return LineStyle.Dashed;
                case AnnotationBorderStyle.Underline:
                    return LineStyle.Underlined;
                case AnnotationBorderStyle.Beveled:
                    return LineStyle.Bevelled;
                default:
                    return LineStyle.None;
            }
        }

       
    }
}

/*
 * Acts as the bindable view model for header and footer settings: it edits the HeaderFooterUI
 * inside the PageSetupUIOptions passed to the constructor, and exposes texts, font styles, preview
 * images and a list of ready-made presets. A page label chosen from HFPages picks which header
 * section and which footer section of that model are active. HFPages itself is built from the
 * DifferentFirst and DifferentOddEven flags. Every text, style and preview property reads or
 * writes those two active sections. When the label or a flag changes, the active sections are
 * resolved again first; then the previews are regenerated through GeneratePreviewForHFSection and
 * change notifications are raised for every dependent property name. Choosing a preset stores a
 * clone of it as the active section, while the font command edits a clone of one part's format and
 * copies its font back only on OK.
 */
using ExcelLibInterop;
using QuareFen;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using OfficeSuite.Localization.Resources;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using QuareFen.Localization.Resources;
using Spreadsheet.Dialogs;
using Spreadsheet.ViewModels.Dialogs;
using static ExcelLibInterop.ExcelLib;
using OfficeWindowViewModel = MiraLor.ViewModels.OfficeWindowViewModel;
using ICommand = System.Windows.Input.ICommand;
using QuareFen.Wpf.Utils;

namespace Spreadsheet.ViewModels
{
    internal class PageSetupHeaderFooterViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Replaced by a new list in UpdatePagesSelector whenever the flags change; because it is a
        /// plain List, the "HFPages" notification is what makes the view pick up the new entries.
        /// It always holds one to three localized labels.
        /// </summary>
        private List<string> _hfWhichPages;
        /// <summary>
        /// One preset list shared by the header and footer pickers, built once in the constructor:
        /// the empty entry at index 0, then the fixed presets, then any current model sections that
        /// match none of them.
        /// </summary>
        private ObservableCollection<PreddefinedHF> _predefinedHFs;

        private string _selectedHFPage; //which page of header/footer user selects
        /// <summary>
        /// The options object passed in; every flag property and section lookup goes through its
        /// HeaderFooterUI, so this class keeps no separate copy of the settings.
        /// </summary>
        private PageSetupUIOptions _data;

        public event PropertyChangedEventHandler PropertyChanged;

        private HeaderFooterUISection _activeHeaderSection; //HeaderFooterUISection related to the current page selection - so it changes with the above selection!
        private HeaderFooterUISection _activeFooterSection; //HeaderFooterUISection related to the current page selection - so it changes with the above selection!

        /// <summary>
        /// Backing fields for the two picker selections; UpdatePredefinedHFs writes them directly
        /// so that syncing the pickers to the current sections does not run the apply logic in the
        /// setters.
        /// </summary>
        private PreddefinedHF _selectedPredefinedHeader;
        private PreddefinedHF _selectedPredefinedFooter;

        #region Binding properties

        public List<string> HFPages { get { return _hfWhichPages; } }
        /// <summary>
        /// The count is 1 only when neither flag is set and the list holds just the "All pages"
        /// label, so the selector is disabled exactly in that case.
        /// </summary>
        public bool IsHFPagesSelectorEnabled { get { return _hfWhichPages.Count > 1; } }
        public string SelectedHFPage
        {
            get { return _selectedHFPage; }
            set
            {
                // A null from the view is ignored, leaving the current label and sections in
                // place; a label must equal one of the localized strings built by
                // UpdatePagesSelector, because the section lookups compare against those strings.
                if (value != _selectedHFPage && value != null)
                {
                    _selectedHFPage = value;
                    RaisePropertyChanged("SelectedHFPage");
                    // The sections are resolved first because the preview, text, style and preset
                    // refreshes that follow all read _activeHeaderSection and
                    // _activeFooterSection.
                    UpdateHFSections();
                    UpdateHeaderPreviews();
                    UpdateFooterPreviews();
                    UpdateTexts();
                    // update predefined headers
                    UpdatePredefinedHFs();
                }
            }
        }

        /// <summary>
        /// Both pickers bind to the same collection instance; only their selected items differ, and
        /// those are held in separate fields.
        /// </summary>
        public ObservableCollection<PreddefinedHF> PredefinedHeaders { get { return _predefinedHFs; } }
        public ObservableCollection<PreddefinedHF> PredefinedFooters { get { return _predefinedHFs; } }

        /// <summary>
        /// The preview images are replaced as whole objects by UpdateHeaderPreviews and
        /// UpdateFooterPreviews, which raise the matching notifications because these
        /// auto-properties raise none themselves.
        /// </summary>
        public ImageSource LeftHeaderPreview { get; private set; }
        public ImageSource CenterHeaderPreview { get; private set; }
        public ImageSource RightHeaderPreview { get; private set; }
        
        public ImageSource LeftFooterPreview { get; private set; }
        public ImageSource CenterFooterPreview { get; private set; }
        public ImageSource RightFooterPreview { get; private set; }

        /// <summary>
        /// Each style property is computed on every read from the active section's format for its
        /// key and has no change detection of its own; UpdateTexts and DoChooseFontForSection raise
        /// its name, built as key plus suffix, for example "LeftHeader" + "FontFamily".
        /// </summary>
        public string LeftHeaderFontFamily { get { return GetFontFamilyForSection("LeftHeader"); } }
        public string CenterHeaderFontFamily { get { return GetFontFamilyForSection("CenterHeader"); } }
        public string RightHeaderFontFamily { get { return GetFontFamilyForSection("RightHeader"); } }
        public string LeftFooterFontFamily { get { return GetFontFamilyForSection("LeftFooter"); } }
        public string CenterFooterFontFamily { get { return GetFontFamilyForSection("CenterFooter"); } }
        public string RightFooterFontFamily { get { return GetFontFamilyForSection("RightFooter"); } }
        public double LeftHeaderFontSize { get { return GetFontSizeForSection("LeftHeader"); } }
        public double CenterHeaderFontSize { get { return GetFontSizeForSection("CenterHeader"); } }
        public double RightHeaderFontSize { get { return GetFontSizeForSection("RightHeader"); } }
        public double LeftFooterFontSize { get { return GetFontSizeForSection("LeftFooter"); } }
        public double CenterFooterFontSize { get { return GetFontSizeForSection("CenterFooter"); } }
        public double RightFooterFontSize { get { return GetFontSizeForSection("RightFooter"); } }

        public TextDecorationCollection LeftHeaderTextDecorations { get { return GetTextDecorationsForSection("LeftHeader"); } }
        public TextDecorationCollection CenterHeaderTextDecorations { get { return GetTextDecorationsForSection("CenterHeader"); } }
        public TextDecorationCollection RightHeaderTextDecorations { get { return GetTextDecorationsForSection("RightHeader"); } }
        public TextDecorationCollection LeftFooterTextDecorations { get { return GetTextDecorationsForSection("LeftFooter"); } }
        public TextDecorationCollection CenterFooterTextDecorations { get { return GetTextDecorationsForSection("CenterFooter"); } }
        public TextDecorationCollection RightFooterTextDecorations { get { return GetTextDecorationsForSection("RightFooter"); } }

        public FontWeight LeftHeaderFontWeight { get { return GetFontWeightForSection("LeftHeader"); } }
        public FontWeight CenterHeaderFontWeight { get { return GetFontWeightForSection("CenterHeader"); } }
        public FontWeight RightHeaderFontWeight { get { return GetFontWeightForSection("RightHeader"); } }
        public FontWeight LeftFooterFontWeight { get { return GetFontWeightForSection("LeftFooter"); } }
        public FontWeight CenterFooterFontWeight { get { return GetFontWeightForSection("CenterFooter"); } }
        public FontWeight RightFooterFontWeight { get { return GetFontWeightForSection("RightFooter"); } }
        public FontStyle LeftHeaderFontStyle { get { return GetFontStyleForSection("LeftHeader"); } }
        public FontStyle CenterHeaderFontStyle { get { return GetFontStyleForSection("CenterHeader"); } }
        public FontStyle RightHeaderFontStyle { get { return GetFontStyleForSection("RightHeader"); } }
        public FontStyle LeftFooterFontStyle { get { return GetFontStyleForSection("LeftFooter"); } }
        public FontStyle CenterFooterFontStyle { get { return GetFontStyleForSection("CenterFooter"); } }
        public FontStyle RightFooterFontStyle { get { return GetFontStyleForSection("RightFooter"); } }
        public Brush LeftHeaderFontColor { get { return GetFontColorForSection("LeftHeader"); } }
        public Brush CenterHeaderFontColor { get { return GetFontColorForSection("CenterHeader"); } }
        public Brush RightHeaderFontColor { get { return GetFontColorForSection("RightHeader"); } }
        public Brush LeftFooterFontColor { get { return GetFontColorForSection("LeftFooter"); } }
        public Brush CenterFooterFontColor { get { return GetFontColorForSection("CenterFooter"); } }
        public Brush RightFooterFontColor { get { return GetFontColorForSection("RightFooter"); } }
        public ObservableCollection<PreddefinedHF> PredefinedHFs { get { return _predefinedHFs; } }

        /// <summary>
        /// Takes one of the six section keys used by GetFormatForSection as its parameter; see
        /// DoChooseFontForSection.
        /// </summary>
        public System.Windows.Input.ICommand ChooseFontForSection { get; }

        public PreddefinedHF SelectedPredefinedHeader
        {
            get
            {
                return _selectedPredefinedHeader;
            }
            set
            {
                // Applying a preset stores a clone of it as the active header section, so later
                // text edits do not change the preset entry itself.
                if (value != _selectedPredefinedHeader)
                {
                    _selectedPredefinedHeader = value;
                    RaisePropertyChanged("SelectedPredefinedHeader");
                    DoApplySelectedPredefinedHeader();
                }
            }
        }
        public PreddefinedHF SelectedPredefinedFooter
        {
            get
            {
                return _selectedPredefinedFooter;
            }
            set
            {
                // Works like the header picker, but on the active footer section.
                if (value != _selectedPredefinedFooter)
                {
                    _selectedPredefinedFooter = value;
                    RaisePropertyChanged("SelectedPredefinedFooter");
                    DoApplySelectedPredefinedFooter();
                }
            }
        }
        public string LeftHeaderText
        {
            // Reads from whichever model section the selected page label resolved to; this throws
            // if no label matched and the section is null.
            get { return _activeHeaderSection.Left; }
            set
            {
                // Writes into the active header section object; only the header previews are
                // regenerated, and the preset picker is not synced to the new text.
                if (value != _activeHeaderSection.Left)
                {
                    _activeHeaderSection.Left = value;
                    RaisePropertyChanged("LeftHeaderText");
                    UpdateHeaderPreviews();
                }
            }
        }
        public string CenterHeaderText
        {
            get { return _activeHeaderSection.Center; }
            set
            {
                if (value != _activeHeaderSection.Center)
                {
                    _activeHeaderSection.Center = value;
                    RaisePropertyChanged("CenterHeaderText");
                    UpdateHeaderPreviews();
                }
            }
        }
        public string RightHeaderText
        {
            get { return _activeHeaderSection.Right; }
            set
            {
                if (value != _activeHeaderSection.Right)
                {
                    _activeHeaderSection.Right = value;
                    RaisePropertyChanged("RightHeaderText");
                    UpdateHeaderPreviews();
                }
            }
        }
        public string LeftFooterText
        {
            get { return _activeFooterSection.Left; }
            set
            {
                // Mirrors the header text setters for the active footer section; only the footer
                // previews are regenerated.
                if (value != _activeFooterSection.Left)
                {
                    _activeFooterSection.Left = value;
                    RaisePropertyChanged("LeftFooterText");
                    UpdateFooterPreviews();

                }
            }
        }
        public string CenterFooterText
        {
            get { return _activeFooterSection.Center; }
            set
            {
                if (value != _activeFooterSection.Center)
                {
                    _activeFooterSection.Center = value;
                    RaisePropertyChanged("CenterFooterText");
                    UpdateFooterPreviews();
                }
            }
        }
        public string RightFooterText
        {
            get { return _activeFooterSection.Right; }
            set
            {
                if (value != _activeFooterSection.Right)
                {
                    _activeFooterSection.Right = value;
                    RaisePropertyChanged("RightFooterText");
                    UpdateFooterPreviews();
                }
            }
        }

        /// <summary>
        /// Maps directly to _data.HeaderFooterUI.DifferentFirst.
        /// Drives the visibility of "Header for first page" / "Footer for first page" items.
        /// </summary>
        public bool IsFirstPageDifferent
        {
            get { return _data.HeaderFooterUI.DifferentFirst; }
            set
            {
                // Turning this on while odd/even is off changes the list from [All pages] to
                // [First page, Rest of pages]; "All pages" is gone, so "First page" becomes
                // selected and the first-page sections become active.
                if (value != _data.HeaderFooterUI.DifferentFirst)
                {
                    _data.HeaderFooterUI.DifferentFirst = value;
                    RaisePropertyChanged("IsFirstPageDifferent");
                    OnChangeHFKinds();
                }
            }
        }

        /// <summary>
        /// Maps directly to _data.HeaderFooterUI.DifferentOddEven.
        /// Drives the visibility of "Header for even pages" / "Footer for even pages" items.
        /// </summary>
        public bool IsOddEvenDifferent
        {
            get { return _data.HeaderFooterUI.DifferentOddEven; }
            set
            {
                // Rebuilding the selector keeps the current label if it still exists, otherwise it
                // picks the first one. For example, on "Even pages", turning odd/even off while
                // first-page stays on gives [First page, Rest of pages], so "First page" is
                // selected.
                if (value != _data.HeaderFooterUI.DifferentOddEven)
                {
                    _data.HeaderFooterUI.DifferentOddEven = value;
                    RaisePropertyChanged("IsOddEvenDifferent");
                    OnChangeHFKinds();
                }
            }
        }

        /// <summary>
        /// Passes straight through to the model flag; unlike the two flags above, it does not
        /// rebuild the page list or the previews.
        /// </summary>
        public bool IsScaleWithDoc
        {
            get { return _data.HeaderFooterUI.ScaleWithDoc; }
            set
            {
                if (value != _data.HeaderFooterUI.ScaleWithDoc)
                {
                    _data.HeaderFooterUI.ScaleWithDoc = value;
                    RaisePropertyChanged("IsScaleWithDoc");
                }
            }
        }

        /// <summary>
        /// Passes straight through to the model flag, with no other refresh.
        /// </summary>
        public bool IsAlignWithMargins
        {
            get { return _data.HeaderFooterUI.AlignWithMargins; }
            set
            {
                if (value != _data.HeaderFooterUI.AlignWithMargins)
                {
                    _data.HeaderFooterUI.AlignWithMargins = value;
                    RaisePropertyChanged("IsAlignWithMargins");
                }
            }
        }

        #endregion Binding properties

        #region Initialization

        public PageSetupHeaderFooterViewModel(PageSetupUIOptions opt)
        {
            _data = opt;
            // The presets must exist before UpdateFromModel runs, because UpdatePagesSelector ends
            // in UpdatePredefinedHFs, which indexes _predefinedHFs.
            CreatePredefinedHFs();
            UpdateFromModel(_data.HeaderFooterUI);

            // The command is created last and only forwards its raw parameter to
            // DoChooseFontForSection.
            ChooseFontForSection = new MiraLor.DelegateCommand(arg =>
            {
                DoChooseFontForSection(arg);
            });

        }

        #endregion Initialization

        #region Internal methods

        private void OnChangeHFKinds()
        {
            // Any flag change rebuilds the label list and everything derived from the selected
            // label.
            UpdatePagesSelector(_data.HeaderFooterUI);
        }

        //HeaderFooterUI has other "kinds" so this needs updating
        private void UpdatePagesSelector(HeaderFooterUI hf)
        {
            // The cases trace as follows: neither flag gives [All pages]; first only gives [First
            // page, Rest of pages]; odd/even only gives [Odd pages, Even pages]; both give [First
            // page, Odd pages, Even pages]. The list is never empty, so index 0 below is always
            // valid.
            _hfWhichPages = new List<string>();

            if (!hf.DifferentOddEven && !hf.DifferentFirst)
            {
                _hfWhichPages.Add(SharedStrings.PageSetUpDlg_AllPages);
            }
            if (hf.DifferentFirst)
            {
                _hfWhichPages.Add(OfficeStrings.PageSetUpDlg_FirstPage);
                if (!hf.DifferentOddEven)
                {
                    _hfWhichPages.Add(OfficeStrings.PageSetUpDlg_RestOfPages);
                }
            }
            if (hf.DifferentOddEven)
            {
                _hfWhichPages.Add(OfficeStrings.PageSetUpDlg_OddPages);
                _hfWhichPages.Add(OfficeStrings.PageSetUpDlg_EvenPages);
            }

            //if selected page no longer present, select first one
            int selIndex = _hfWhichPages.IndexOf(_selectedHFPage);
            // IndexOf returns -1 when the previous label is absent, including on the first call
            // when _selectedHFPage is still null; clamping to 0 then selects the first label.
            selIndex = Math.Max(0, selIndex);

            string selValue = _hfWhichPages[selIndex];

            // The new list is announced before the selection. The field is written directly
            // instead of through SelectedHFPage, whose setter skips unchanged values; the refresh
            // below runs every time, including on the first call from the constructor.
            RaisePropertyChanged("HFPages");
            _selectedHFPage = selValue;
            RaisePropertyChanged("SelectedHFPage");
            RaisePropertyChanged("IsHFPagesSelectorEnabled");

            //update visible headerFooterUISections
            UpdateHFSections();
            UpdatePreviews();
            UpdateTexts();
            UpdatePredefinedHFs();
        }

        /// <summary>
        /// Moves each picker to the first preset that matches the active section, checking the
        /// empty entry at 0 first; when nothing matches, the previous selection stays. The fields
        /// are set directly so the setters do not clone a preset back into the model.
        /// </summary>
        private void UpdatePredefinedHFs()
        {
            int active;
            // footer... take the *first* found
            active = FindPredefinedHFIndex(_activeFooterSection);
            if (active > -1)
            {
                _selectedPredefinedFooter = _predefinedHFs[active];
                RaisePropertyChanged("SelectedPredefinedFooter");
            }
            // header ... take the *first* found
            active = FindPredefinedHFIndex(_activeHeaderSection);
            if (active > -1)
            {
                _selectedPredefinedHeader = _predefinedHFs[active];
                RaisePropertyChanged("SelectedPredefinedHeader");
            }
        }

        private void UpdateHFSections()
        {
            // Both fields follow _selectedHFPage, so this runs whenever the label changes.
            _activeFooterSection = GetActiveFooterSection();
            _activeHeaderSection = GetActiveHeaderSection();
        }

        /// <summary>
        /// Maps the selected label to a model section. "All pages", "Rest of pages" and "Odd pages"
        /// all share OddHeader, so text entered under one of them appears under the others after
        /// the flags change. A label matching none of the five gives null.
        /// </summary>
        private HeaderFooterUISection GetActiveHeaderSection()
        {
            if (_selectedHFPage == SharedStrings.PageSetUpDlg_AllPages)
                return _data.HeaderFooterUI.OddHeader;
            if (_selectedHFPage == OfficeStrings.PageSetUpDlg_FirstPage)
                return _data.HeaderFooterUI.FirstHeader;
            if (_selectedHFPage == OfficeStrings.PageSetUpDlg_RestOfPages)
                return _data.HeaderFooterUI.OddHeader;
            if (_selectedHFPage == OfficeStrings.PageSetUpDlg_OddPages)
                return _data.HeaderFooterUI.OddHeader;
            if (_selectedHFPage == OfficeStrings.PageSetUpDlg_EvenPages)
                return _data.HeaderFooterUI.EvenHeader;

            return null;
        }

        /// <summary>
        /// Uses the same label mapping as GetActiveHeaderSection, applied to the footer sections.
        /// </summary>
        private HeaderFooterUISection GetActiveFooterSection()
        {
            if (_selectedHFPage == SharedStrings.PageSetUpDlg_AllPages)
                return _data.HeaderFooterUI.OddFooter;
            if (_selectedHFPage == OfficeStrings.PageSetUpDlg_FirstPage)
                return _data.HeaderFooterUI.FirstFooter;
            if (_selectedHFPage == OfficeStrings.PageSetUpDlg_RestOfPages)
                return _data.HeaderFooterUI.OddFooter;
            if (_selectedHFPage == OfficeStrings.PageSetUpDlg_OddPages)
                return _data.HeaderFooterUI.OddFooter;
            if (_selectedHFPage == OfficeStrings.PageSetUpDlg_EvenPages)
                return _data.HeaderFooterUI.EvenFooter;

            return null;
        }

        /// <summary>
        /// Stores a replacement section in both the active field and the model slot chosen by the
        /// same label mapping as GetActiveHeaderSection, so both refer to the same object. If the
        /// label matches none of the five, only the field changes.
        /// </summary>
        private void SetActiveHeaderSection(HeaderFooterUISection val)
        {
            _activeHeaderSection = val;

            if (_selectedHFPage == SharedStrings.PageSetUpDlg_AllPages)
            {
                _data.HeaderFooterUI.OddHeader = val;
                return;
            }
            if (_selectedHFPage == OfficeStrings.PageSetUpDlg_FirstPage)
            {
                _data.HeaderFooterUI.FirstHeader = val;
                return;
            }
            if (_selectedHFPage == OfficeStrings.PageSetUpDlg_RestOfPages)
            {
                _data.HeaderFooterUI.OddHeader = val;
                return;
            }
            if (_selectedHFPage == OfficeStrings.PageSetUpDlg_OddPages)
            {
                _data.HeaderFooterUI.OddHeader = val;
                return;
            }
            if (_selectedHFPage == OfficeStrings.PageSetUpDlg_EvenPages)
            {
                _data.HeaderFooterUI.EvenHeader = val;
                return;
            }
        }

        /// <summary>
        /// Footer counterpart of SetActiveHeaderSection, using the same label mapping.
        /// </summary>
        private void SetActiveFooterSection(HeaderFooterUISection val)
        {
            _activeFooterSection = val;

            if (_selectedHFPage == SharedStrings.PageSetUpDlg_AllPages)
            {
                _data.HeaderFooterUI.OddFooter = val;
                return;
            }
            if (_selectedHFPage == OfficeStrings.PageSetUpDlg_FirstPage)
            {
                _data.HeaderFooterUI.FirstFooter = val;
                return;
            }
            if (_selectedHFPage == OfficeStrings.PageSetUpDlg_RestOfPages)
            {
                _data.HeaderFooterUI.OddFooter = val;
                return;
            }
            if (_selectedHFPage == OfficeStrings.PageSetUpDlg_OddPages)
            {
                _data.HeaderFooterUI.OddFooter = val;
                return;
            }
            if (_selectedHFPage == OfficeStrings.PageSetUpDlg_EvenPages)
            {
                _data.HeaderFooterUI.EvenFooter = val;
                return;
            }
        }

        private void UpdateHeaderPreviews()
        {
            var hf = _activeHeaderSection;

            // All three previews use the current DPI for both axes and the same height argument;
            // the centre part gets a width argument one less than the sides.
            int dpi = UIHelper.GetCurrentDPI();

            // Each call passes the whole section together with an option value naming the part to
            // render, and each result replaces the old image, so a notification follows every
            // assignment.
            LeftHeaderPreview = GeneratePreviewForHFSection((uint)GeneratePreviewForHFSectionOption.gpHFLeftHeader, hf, 155, 74, dpi, dpi);
            RaisePropertyChanged("LeftHeaderPreview");
            CenterHeaderPreview = GeneratePreviewForHFSection((uint)GeneratePreviewForHFSectionOption.gpHFCenterHeader, hf, 154, 74, dpi, dpi);
            RaisePropertyChanged("CenterHeaderPreview");
            RightHeaderPreview = GeneratePreviewForHFSection((uint)GeneratePreviewForHFSectionOption.gpHFRightHeader, hf, 155, 74, dpi, dpi);
            RaisePropertyChanged("RightHeaderPreview");
        }

        private void UpdateFooterPreviews()
        {
            var hf = _activeFooterSection;

            int dpi = UIHelper.GetCurrentDPI();

            // The footer option values select which footer part of the active footer section is
            // rendered.
            LeftFooterPreview = GeneratePreviewForHFSection((uint)GeneratePreviewForHFSectionOption.gpHFLeftFooter, hf, 155, 74, dpi, dpi);
            RaisePropertyChanged("LeftFooterPreview");
            CenterFooterPreview = GeneratePreviewForHFSection((uint)GeneratePreviewForHFSectionOption.gpHFCenterFooter, hf, 154, 74, dpi, dpi);
            RaisePropertyChanged("CenterFooterPreview");
            RightFooterPreview = GeneratePreviewForHFSection((uint)GeneratePreviewForHFSectionOption.gpHFRightFooter, hf, 155, 74, dpi, dpi);
            RaisePropertyChanged("RightFooterPreview");
        }

        /// <summary>
        /// Used where either side may have changed: after the flags rebuild the page list, and
        /// after a font change, where regenerating both saves mapping the key to a side.
        /// </summary>
        private void UpdatePreviews()
        {
            UpdateHeaderPreviews();
            UpdateFooterPreviews();
        }

        private void UpdateTexts()
        {
            // The keys match the prefixes of the style property names; 6 keys times 6 suffixes
            // gives 36 style notifications, plus the six text ones, so bindings read everything
            // again from the newly active sections.
            string[] keys = new string[] { "LeftHeader", "LeftFooter", "CenterHeader", "CenterFooter", "RightHeader", "RightFooter" };
            RaisePropertyChanged("LeftHeaderText");
            RaisePropertyChanged("CenterHeaderText");
            RaisePropertyChanged("RightHeaderText");
            RaisePropertyChanged("LeftFooterText");
            RaisePropertyChanged("CenterFooterText");
            RaisePropertyChanged("RightFooterText");

            foreach (string key in keys)
            {
                RaisePropertyChanged(key + "FontFamily");
                RaisePropertyChanged(key + "FontSize");
                RaisePropertyChanged(key + "TextDecorations");
                RaisePropertyChanged(key + "FontWeight");
                RaisePropertyChanged(key + "FontStyle");
                RaisePropertyChanged(key + "FontColor");
            }
        }

        private void DoApplySelectedPredefinedHeader()
        {
            // The preset is cloned before it is stored in the model, so editing the result leaves
            // the preset unchanged; texts and styles are raised again because the whole section
            // object was swapped.
            SetActiveHeaderSection(_selectedPredefinedHeader._data.Clone());
            UpdateHeaderPreviews();
            UpdateTexts();
        }

        private void DoApplySelectedPredefinedFooter()
        {
            // Same as the header case: the clone replaces the active footer section, and all text
            // and style bindings are refreshed.
            SetActiveFooterSection(_selectedPredefinedFooter._data.Clone());
            UpdateFooterPreviews();
            UpdateTexts();
        }

        #endregion Internal methods

        #region Model - Viewmodel conversions

        //Update this ViewModel from the data - used when user discards this eg clicks Cancel on PageSetupDlg
        private void UpdateFromModel(HeaderFooterUI hf)
        {
            // Rebuilding the page list also resolves the sections again and refreshes the
            // previews, texts and preset selections. The hf argument supplies only the flags for
            // the list; the section lookups read _data.HeaderFooterUI.
            UpdatePagesSelector(hf);
        }

        #endregion Model <-> Viewmodel conversions

        #region INotifyPropertyChanged Members

        private void RaisePropertyChanged(string name)
        {
            // The handler is copied to a local before the null check, so a handler removed between
            // the check and the call cannot cause a null invocation.
            var ev = PropertyChanged;

            if (ev != null)
                ev(this, new PropertyChangedEventArgs(name));
        }

        #endregion INotifyPropertyChanged Members

        #region Predefined HFs initialization
        private void CreatePredefinedHFs()
        {
            // The author comes from the main window's view model and its document; if either is
            // missing, the author stays empty and the author-based presets get an empty author
            // part.
            var app = MiraLor.EldaNix.Current;
            var main = app.MainWindow;

            OfficeWindowViewModel vm = ((FrameworkElement)main).DataContext as OfficeWindowViewModel;

            string currentAuthor = String.Empty;

            if (vm != null && vm.Document != null)
            {
                currentAuthor = vm.Document.CurrentAuthor;
            }

            Format templateFormat = _data.HeaderFooterUI.DefaultFormat.Clone();

            if (templateFormat.Font == null)
            {
                templateFormat.Font = new Font();
            }

            // it is required that the bold flag is on
            templateFormat.Font.Bold = true;

            _predefinedHFs = new ObservableCollection<PreddefinedHF>();

            //empty ellipse (custom)
            _predefinedHFs.Add(new PreddefinedHF(null));

            // Each localized preset text falls back to an English literal when the resource
            // returns null.
            string preconfPg = OfficeStrings.Excel_hf_prePg ?? "Page &P";

            string preconfConf = OfficeStrings.Excel_hf_preConf ?? "Confidential";

            string preconfPrep = OfficeStrings.Excel_hf_prePrep ?? "Prepared by ???";
            // The "???" marker in the localized text is replaced by the author. For example,
            // "Prepared by ???" with author "AB" finds the marker at 12, so pre is "Prepared by ";
            // since 12 + 3 = 15 is not less than the length 15, post is empty, giving "Prepared by
            // AB". Without a marker, the whole text becomes the author.
            int index = preconfPrep.IndexOf("???");

            if (index < 0)
            {
                preconfPrep = currentAuthor;
            }
            else
            {
                string pre = index == 0 ? "" : preconfPrep.Substring(0, index);
                string post = (index + 3 < preconfPrep.Length) ? preconfPrep.Substring(index + 3) : "";
                preconfPrep = pre + currentAuthor + post;
            }

            // Entries are added in the order the pickers list them, and the &-prefixed strings are
            // passed through unchanged. The page text preconfPg and the confidential text are
            // reused across several entries.
            _predefinedHFs.Add(new PreddefinedHF(null, preconfPg, null));
            _predefinedHFs.Add(new PreddefinedHF(null, OfficeStrings.Excel_hf_prePgPgs ?? "Page &P of &N", null));
            _predefinedHFs.Add(new PreddefinedHF(null, "&A", null));
            _predefinedHFs.Add(new PreddefinedHF("&B" + preconfConf + "&B", "&D", preconfPg));
            _predefinedHFs.Add(new PreddefinedHF(null, "&F", null));
            _predefinedHFs.Add(new PreddefinedHF(null, "&Z&F", null));
            _predefinedHFs.Add(new PreddefinedHF(null, "&A", preconfPg));
            _predefinedHFs.Add(new PreddefinedHF("&A", "&B" + preconfConf + "&B", preconfPg));
            _predefinedHFs.Add(new PreddefinedHF(null, "&F", preconfPg));
            _predefinedHFs.Add(new PreddefinedHF(null, "&Z&F", preconfPg));
            _predefinedHFs.Add(new PreddefinedHF(null, preconfPg, "&A"));
            _predefinedHFs.Add(new PreddefinedHF(null, preconfPg, "&F"));
            _predefinedHFs.Add(new PreddefinedHF(null, preconfPg, "&Z&F"));
            _predefinedHFs.Add(new PreddefinedHF(currentAuthor, preconfPg, "&D"));
            _predefinedHFs.Add(new PreddefinedHF(null, preconfPrep, preconfPg));
            // possibly add custom ones now

            if (-1 == FindPredefinedHFIndex(_data.HeaderFooterUI.FirstHeader))
            {
                _predefinedHFs.Add(new PreddefinedHF(_data.HeaderFooterUI.FirstHeader));
            }

            if (-1 == FindPredefinedHFIndex(_data.HeaderFooterUI.OddHeader))
            {
                _predefinedHFs.Add(new PreddefinedHF(_data.HeaderFooterUI.OddHeader));
            }

            if (-1 == FindPredefinedHFIndex(_data.HeaderFooterUI.EvenHeader))
            {
                _predefinedHFs.Add(new PreddefinedHF(_data.HeaderFooterUI.EvenHeader));
            }

            if (-1 == FindPredefinedHFIndex(_data.HeaderFooterUI.FirstFooter))
            {
                _predefinedHFs.Add(new PreddefinedHF(_data.HeaderFooterUI.FirstFooter));
            }

            if (-1 == FindPredefinedHFIndex(_data.HeaderFooterUI.OddFooter))
            {
                _predefinedHFs.Add(new PreddefinedHF(_data.HeaderFooterUI.OddFooter));
            }

            if (-1 == FindPredefinedHFIndex(_data.HeaderFooterUI.EvenFooter))
            {
                _predefinedHFs.Add(new PreddefinedHF(_data.HeaderFooterUI.EvenFooter));
            }
        }

        /// <summary>
        /// Linear search using PreddefinedHF.eq, returning the first matching index or -1; the
        /// empty entry at 0 is tested first.
        /// </summary>
        private int FindPredefinedHFIndex(HeaderFooterUISection el)
        {
            for (int i = 0; i < _predefinedHFs.Count; i++)
            {
                if (_predefinedHFs[i].eq(el))
                    return i;
            }

            return -1;
        }

        #endregion Predefined HFs initialization

        #region Auxiliary - UI properties

        /// <summary>
        /// Resolves the section again from the current label on every call, instead of using the
        /// active fields; an unknown or null key matches no case and leaves res null.
        /// </summary>
        Format GetFormatForSection(string nm)
        {
            Format res = null;
            switch (nm)
            {
                case "LeftHeader":
                    res = GetActiveHeaderSection().LeftFormat;
                    break;
                case "CenterHeader":
                    res = GetActiveHeaderSection().CenterFormat;
                    break;
                case "RightHeader":
                    res = GetActiveHeaderSection().RightFormat;
                    break;
                case "LeftFooter":
                    res = GetActiveFooterSection().LeftFormat;
                    break;
                case "CenterFooter":
                    res = GetActiveFooterSection().CenterFormat;
                    break;
                case "RightFooter":
                    res = GetActiveFooterSection().RightFormat;
                    break;
            }

            return res;
        }



        // the UI bindings; we care only about Font Name, Size, Bold, Italic, Strikethrough, Underline(s), Color
        string GetFontFamilyForSection(string v)
        {
            Format fmt = GetFormatForSection(v);
            // A missing format, a missing font, or a null or empty name all fall back to
            // "Calibri".
            if (!string.IsNullOrEmpty(fmt?.Font?.Name))
            {
                return fmt?.Font?.Name;
            }
            return "Calibri";
        }

        double GetFontSizeForSection(string v)
        {
            // The size is treated as points, with 11 when absent, and converted at 96 units per
            // inch: 11 * 96 / 72 ≈ 14.67.
            double size = GetFormatForSection(v)?.Font?.Size ?? 11;
            return size * 96 / 72;
        }

        TextDecorationCollection GetTextDecorationsForSection(string v)
        {
            Format fmt = GetFormatForSection(v);

            TextDecorationCollection res = new TextDecorationCollection();

            // Single and double underline both map to one underline decoration; strikethrough is
            // added independently, so both decorations can appear together.
            if ((fmt?.Font?.Underline == true) || (fmt?.Font?.DoubleUnderline == true))
            {
                res.Add(TextDecorations.Underline);
            }

            if (fmt?.Font?.Strikethrough == true)
            {
                res.Add(TextDecorations.Strikethrough);
            }

            return res;
        }

        FontWeight GetFontWeightForSection(string v)
        {
            // A missing format or font reads as not bold; the italic check below follows the same
            // rule.
            bool isBold = GetFormatForSection(v)?.Font?.Bold ?? false;
            return isBold ? FontWeights.Bold : FontWeights.Normal;
        }

        FontStyle GetFontStyleForSection(string v)
        {
            bool isItalic = GetFormatForSection(v)?.Font?.Italic ?? false;
            return isItalic ? FontStyles.Italic : FontStyles.Normal;
        }

        Brush GetFontColorForSection(string v)
        {
            Color? color = GetFormatForSection(v)?.Font?.Color;
            // A new brush is created on each read; without a colour, it uses the application
            // resource "InvariantDefaultLibraryFontColor".
            return new SolidColorBrush(color ?? (Color)Application.Current.Resources["InvariantDefaultLibraryFontColor"]);
        }

        void DoChooseFontForSection(object param)
        {
            // The parameter is a section key; a non-string or unknown key yields no format, and
            // the method then does nothing.
            string name = param as string;

            Format fmt = GetFormatForSection(name);
            if (fmt != null)
            {
                // show app's existing UI
                StandaloneFontFormatDialog f = new StandaloneFontFormatDialog();
                // The dialog edits a clone, so Cancel leaves the section untouched; on OK only the
                // clone's Font is copied back, and any other changes in the clone are dropped.
                Format clone = fmt.Clone();

                FontControlViewModel fontVM = new FontControlViewModel(clone, false);
                f.DataContext = fontVM;
                bool? ok = f.ShowDialog();
                if (ok == true)
                {
                    // The key is switched on again to reach the same format that fmt came from,
                    // and its Font is replaced with the clone's.
                    switch (name)
                    {
                        case "LeftHeader":
                            GetActiveHeaderSection().LeftFormat.Font = clone.Font;
                            break;
                        case "CenterHeader":
                            GetActiveHeaderSection().CenterFormat.Font = clone.Font;
                            break;
                        case "RightHeader":
                            GetActiveHeaderSection().RightFormat.Font = clone.Font;
                            break;
                        case "LeftFooter":
                            GetActiveFooterSection().LeftFormat.Font = clone.Font;
                            break;
                        case "CenterFooter":
                            GetActiveFooterSection().CenterFormat.Font = clone.Font;
                            break;
                        case "RightFooter":
                            GetActiveFooterSection().RightFormat.Font = clone.Font;
                            break;
                    }


                    // Only the six style properties of this key are raised, but both sides'
                    // previews are regenerated.
                    RaisePropertyChanged(name + "FontFamily");
                    RaisePropertyChanged(name + "FontSize");
                    RaisePropertyChanged(name + "TextDecorations");
                    RaisePropertyChanged(name + "FontWeight");
                    RaisePropertyChanged(name + "FontStyle");
                    RaisePropertyChanged(name + "FontColor");

                    UpdatePreviews();
                }
            }
        }
        #endregion Auxiliary - UI properties
    }
}

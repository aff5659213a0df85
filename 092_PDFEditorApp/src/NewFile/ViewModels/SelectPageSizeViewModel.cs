/*
 * Holds the state of a page-size dialog: a list of paper kinds, the chosen paper, width, height
 * and orientation. The constructor restores the last choice from SettingsHelper. Choosing a paper
 * fills width and height from it, while typing a width or height rebuilds the list's Custom entry
 * and then reselects whichever paper matches the new size. OK checks both values against MinValue
 * and MaxValue, stores them in settings and closes with a successful SelectPageSizeResult; Cancel
 * closes with false and zero sizes.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;
using OfficeSuite.Localization;
using PDFCommon.Utils;
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.Results;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;

namespace PDFEditorApp.NewFile.ViewModels;

public class SelectPageSizeViewModel : DialogAware
{
    /// <summary>
    /// Number of decimals that Width and Height are rounded to before they are compared with a
    /// paper's size in ChangePaper.
    /// </summary>
    private const int precisionDecimals = 1;

    private PaperSizeItem selectedPaper;
    private double width;
    private double height;
    private bool isPortrait;
    private bool isWidthInvalid;
    private bool isHeightInvalid;
    private readonly ILogger logger;

    public SelectPageSizeViewModel(ILogger logger)
    {
        this.logger = logger;

        OkCommand = new DelegateCommand(Ok);
        CancelCommand = new DelegateCommand(Cancel);
        PapersList = PaperSizeItem.GeneratePaperSizeItems();

        bool setSelectedPaper = false;

        // There are four starting cases. A saved standard kind found in the list is selected, then
        // the saved size overrides it. A saved kind missing from the list falls back to the first
        // item. No saved kind selects the first item in portrait. A saved Custom kind rebuilds the
        // Custom entry from the saved size and picks the matching paper.
        var paper = SettingsHelper.Paper;
        if (paper.HasValue && paper != PaperKind.Custom)
        {
            foreach (var paperItem in PapersList)
            {
                if (paperItem.Kind == paper.Value)
                {
                    // isPortrait is still false here, so the setter lays the paper out in
                    // landscape; the saved width and height replace those values right after.
                    SelectedPaper = paperItem;
                    width = SettingsHelper.PageWidth;
                    height = SettingsHelper.PageHeight;
                    setSelectedPaper = true;
                    break;
                }
            }
            if (!setSelectedPaper)
            {
                SelectedPaper = PapersList.FirstOrDefault();
            }
        }
        else // Set default page size
        {
            if (!paper.HasValue)
            {
                isPortrait = true;
                SelectedPaper = PapersList.FirstOrDefault();
            }
            else
            {
                width = SettingsHelper.PageWidth;
                height = SettingsHelper.PageHeight;
                ModifyCustomPageSizeItem();
                ChangePaper();
            }
        }

        // Orientation is finally derived from the resulting size in every branch; equal sides
        // count as portrait.
        isPortrait = width <= height;
    }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        Title = LocalizersRegistry.Localize("CreatetWithBlankPageDialogTitle");
    }

    public ICommand OkCommand { get; }

    public ICommand CancelCommand { get; }

    public List<PaperSizeItem> PapersList { get; }

    public PaperSizeItem SelectedPaper
    {
        get => selectedPaper;
        set
        {
            // Assigning the same instance changes nothing. A different one overwrites the fields
            // directly, not through Width and Height, so ChangePaper is not re-entered.
            if (!ReferenceEquals(selectedPaper, value))
            {
                SetProperty(ref selectedPaper, value);

                // A paper of 300 by 500 gives width 300 and height 500 in portrait, and width 500
                // and height 300 in landscape.
                width = isPortrait ? Math.Min(value.Width, value.Height) : Math.Max(value.Width, value.Height);
                height = isPortrait ? Math.Max(value.Width, value.Height) : Math.Min(value.Width, value.Height);

                RaisePropertyChanged(nameof(Width));
                RaisePropertyChanged(nameof(Height));
            }
        }
    }

    public double Width
    {
        get => width;
        set
        {
            // Each edit replaces the Custom entry with the new size before ChangePaper looks for a
            // match, so the fallback in ChangePaper finds a Custom entry.
            SetProperty(ref width, value);
            ModifyCustomPageSizeItem();
            ChangePaper();
        }
    }

    public double Height
    {
        get => height;
        set
        {
            SetProperty(ref height, value);
            ModifyCustomPageSizeItem();
            ChangePaper();
        }
    }

    public bool IsWidthInvalid
    {
        get => isWidthInvalid;
        set => SetProperty(ref isWidthInvalid, value);
    }

    public bool IsHeightInvalid
    {
        get => isHeightInvalid;
        set => SetProperty(ref isHeightInvalid, value);
    }

    public double MaxValue => 7200d;

    public double MinValue => 72d;

    public bool IsPortrait
    {
        get => isPortrait;
        set
        {
            // Only a real change swaps width and height; assigning the current orientation keeps
            // the values.
            if (value != IsPortrait)
            {
                SetProperty(ref isPortrait, value);
                SwapDimensions();
            }
        }
    }

    private void Cancel()
    {
        RaiseRequestClose(new SelectPageSizeResult(false, 0d, 0d));
    }

    private void Ok()
    {
        PdfEditorDialogService dialogService = new();

        UnitConverter converter = new()
        {
            ValueType = UnitType.Centimeter, RoundingPrecisionDecimals = 0.01f
        };

        // The limits are converted only for display in the message; the check itself uses the raw
        // MinValue and MaxValue.
        object minValue = converter.Convert(MinValue, typeof(string), null, null);
        object maxValue = converter.Convert(MaxValue, typeof(string), null, null);

        // Width is checked first and a failure returns at once, so at most one message is shown
        // and Height's flag keeps its previous value.
        IsWidthInvalid = false;
        if (!IsValueValid(Width))
        {
            dialogService.ShowMessageBox(
                string.Format(LocalizersRegistry.Localize("InvalidPageSizeMessage"), minValue, maxValue,
                    LocalizersRegistry.Localize("WidthDimension")),
                LocalizersRegistry.Localize("InvalidPageSizeTitle"));
            IsWidthInvalid = true;
            return;
        }

        IsHeightInvalid = false;
        if (!IsValueValid(Height))
        {
            dialogService.ShowMessageBox(
                string.Format(LocalizersRegistry.Localize("InvalidPageSizeMessage"), minValue, maxValue,
                    LocalizersRegistry.Localize("HeightDimension")),
                LocalizersRegistry.Localize("InvalidPageSizeTitle"));
            IsHeightInvalid = true;
            return;
        }

        // If saving the settings fails, the error is logged and the dialog still closes with the
        // chosen size.
        try
        {
            SettingsHelper.Paper = SelectedPaper?.Kind;
            SettingsHelper.PageWidth = Width;
            SettingsHelper.PageHeight = Height;
        }
        catch (Exception ex)
        {
            logger.LogError("Save settings failed", ex);
        }
       
        RaiseRequestClose(new SelectPageSizeResult(true, Width, Height));
    }

    private void SwapDimensions()
    {
        double tempHeight = height;
        double tempWidth = width;

        width = tempHeight;
        height = tempWidth;

        RaisePropertyChanged(nameof(Width));
        RaisePropertyChanged(nameof(Height));
    }

    private void ChangePaper()
    {
        // Setting IsPortrait here runs SwapDimensions whenever the new orientation differs from
        // the current one.
        IsPortrait = Width <= Height;

        PaperSizeItem paper;

        // A match needs both sides equal after rounding to one decimal, so Width 210.04 compares
        // as 210.0. In landscape, Width is compared with the paper's Height and Height with its
        // Width.
        if (IsPortrait)
        {
            paper = PapersList.FirstOrDefault(ps =>
                ps.Width == Math.Round(Width, precisionDecimals) && ps.Height == Math.Round(Height, precisionDecimals));
        }
        else
        {
            paper = PapersList.FirstOrDefault(ps =>
                ps.Width == Math.Round(Height, precisionDecimals) && ps.Height == Math.Round(Width, precisionDecimals));
        }

        if (paper == null)
        {
            // When no standard size matches, the Custom entry is chosen. Every caller in this
            // class rebuilds that entry just before calling, and First would throw if it were
            // missing.
            paper = PapersList.First(ps => ps.Kind == PaperKind.Custom);
        }

        SelectedPaper = paper;
    }

    private void ModifyCustomPageSizeItem()
    {
        // Only one Custom entry is kept: the first existing one is removed, and a new one with the
        // current Width and Height is appended at the end of the list.
        var customPaper = PapersList.FirstOrDefault(ps => ps.Kind == PaperKind.Custom);
        if (customPaper != null)
        {
            PapersList.Remove(customPaper);
        }

        PapersList.Add(new PaperSizeItem(PaperKind.Custom, Width, Height, false));
    }

    /// <summary>
    /// The bounds are inclusive: 72 and 7200 pass, while 71.9 and 7200.1 fail.
    /// </summary>
    private bool IsValueValid(double value) => value >= MinValue && value <= MaxValue;
}

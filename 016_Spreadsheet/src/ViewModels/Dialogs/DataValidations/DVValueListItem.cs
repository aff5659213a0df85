/*
 * Holds one entry of a data validation value list together with its display colors, which a view
 * binds to through PropertyChanged. Picking a palette color through SelectedForeColorItem sets the
 * background, and RecalcForeground then derives a contrasting text color by finding the item in
 * the theme's header, main or standard palette, in that order. The custom colors dialog instead
 * sets background and foreground separately. Getters show black text and a transparent fill when
 * nothing is stored, while the HasCustom flags report whether a visible color really is stored.
 */
using ExcelLibInterop;
using QuareFen;
using QuareFen.Wpf.Controls;
using MiraLor;
using OfficeSuite;
using OfficeSuite.Localization;
using Spreadsheet.Dialogs;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using MiraLor.Controls;
using ColorItem = MiraLor.ColorItem;

namespace Spreadsheet.ViewModels.Dialogs.DataValidations;

public class DVValueListItem : INotifyPropertyChanged
{
    private ColorItem _colors;
    private SolidColorBrush _foreground;
    private SolidColorBrush _background;
    private string _value;
    /// <summary>
    /// Null when there is no document view model; the palette index helpers then return -1.
    /// </summary>
    public MiraLor.Controls.ThemeColorsViewModel ThemeColorsViewModel => ViewModelsFactory.DocumentViewModelOrNull?.Theme.ThemeColorsViewModel;

    public string Value
    {
        get => _value;
        set
        {
            if (_value != value)
            {
                _value = value;
                RaisePropertyChanged(nameof(Value));
            }
        }
    }

    public SolidColorBrush Foreground
    {
        // An unset foreground reads as black, but HasCustomForeground still reports false because
        // it tests the stored field.
        get => _foreground ?? Brushes.Black;
        set
        {
            // Compares brush references, so a new brush of the same color still counts as a
            // change.
            if (value != _foreground)
            {
                _foreground = value;
                RaisePropertyChanged(nameof(Foreground));
                RaisePropertyChanged(nameof(HasCustomForeground));
            }
        }
    }

    public SolidColorBrush Background
    {
        get => _background ?? Brushes.Transparent;
        set
        {
            if (value != _background)
            {
                _background = value;
                RaisePropertyChanged(nameof(Background));
                RaisePropertyChanged(nameof(HasCustomBackground));
            }
        }
    }

    public bool HasCustomForeground
    {
        get { return HasVisibleColor(_foreground); }
    }

    public bool HasCustomBackground
    {
        get { return HasVisibleColor(_background); }
    }

    static bool HasVisibleColor(SolidColorBrush brush)
    {
        // A color counts as custom only when its alpha is above 0, so a null brush and a
        // transparent one both give false.
        return (brush?.Color.A ?? 0) > 0;
    }

    public ICommand SelectAnotherColors => new DelegateCommand(arg =>
    {
        DoSelectAnotherColors();
    });


    /// <summary>
    /// All three lookups search for the selected item, the same item whose color became the
    /// background.
    /// </summary>
    int HeaderPaletteSelectedIndex => ThemeColorsViewModel.IndexOfHeaderPaletteColor(SelectedForeColorItem);
    int MainPaletteSelectedIndex => ThemeColorsViewModel.IndexOfMainPaletteColor(SelectedForeColorItem);
    int StandardPaletteSelectedIndex => ThemeColorsViewModel.IndexOfStandardPaletteColor(SelectedForeColorItem);

    public ColorItem SelectedForeColorItem
    {
        get => _colors;
        set
        {
            if (value != _colors)
            {
                _colors = value;
                // The chosen item's color becomes the background (transparent when the item is
                // null), and the foreground is then derived from it.
                _background = new SolidColorBrush(_colors?.Color ?? Colors.Transparent);

                RaisePropertyChanged(nameof(SelectedForeColorItem));
                RaisePropertyChanged(nameof(Background));
                RaisePropertyChanged(nameof(HasCustomBackground));

                RecalcForeground();
            }
        }
    }

    /// <summary>
    /// Weighted brightness from 0 to 255: white gives sqrt(255² × 1.0) = 255, pure red gives
    /// sqrt(65025 × 0.241) ≈ 125.
    /// </summary>
    private static int Brightness(Color c) =>
        (int)Math.Sqrt(
            c.R * c.R * .241 +
            c.G * c.G * .691 +
            c.B * c.B * .068);

    internal void RecalcForeground()
    {
        var headerSel = HeaderPaletteSelectedIndex;
        if (headerSel > -1)
        {
            // The main palette is read as groups of five per header color, so header index 2 pairs
            // with main entries 10 and 14, the first and last of its group.
            var mainDark = ThemeColorsViewModel.MainPaletteColors.ElementAt(headerSel * 5).Color;
            var mainLight = ThemeColorsViewModel.MainPaletteColors.ElementAt(headerSel * 5 + 4).Color;

            // those for header. should recalc the Foreground
            int headerBrightness = Brightness(ThemeColorsViewModel.HeaderPaletteColors.ElementAt(headerSel).Color);
            int darkBrightness = Brightness(mainLight);
            int lightBrightness = Brightness(mainDark);

            // Whichever end of the group is further in brightness from the header color becomes
            // the text: if the header is nearer entry +4, entry +0 is used, otherwise entry +4.
            if (Math.Abs(headerBrightness - darkBrightness) < Math.Abs(headerBrightness - lightBrightness))
                Foreground = new SolidColorBrush(mainDark);
            else
                Foreground = new SolidColorBrush(mainLight);

            return;
        }

        // same for main
        var mainSel = MainPaletteSelectedIndex;
        if (mainSel > -1)
        {
            // this was selected so this should change stuff
            // if it's in the dark row, set it's column lighter
            // if it's in the light row, set it's column darker

            int selPosition = mainSel % 5;
            // Positions 2 to 4 in a group take the group's first entry and positions 0 and 1 take
            // its last: main index 13 is position 3 and uses entry 10, index 6 is position 1 and
            // uses entry 9.
            if (selPosition > 1)
                Foreground = new SolidColorBrush(ThemeColorsViewModel.MainPaletteColors.ElementAt(mainSel - selPosition).Color);
            else
                Foreground = new SolidColorBrush(ThemeColorsViewModel.MainPaletteColors.ElementAt(mainSel - selPosition + 4).Color);

            return;
        }

        // not main or header
        var standSel = StandardPaletteSelectedIndex;
        // Outside both theme palettes the color comes from the standard palette, or else from the
        // current background.
        var color = standSel > -1 ? ThemeColorsViewModel.StandardPaletteItems.ElementAt(standSel).Color : Background.Color;
        // A fully transparent color clears the stored foreground directly, so the getter falls
        // back to black and HasCustomForeground turns false.
        if (color.A == 0)
        {
            _foreground = null;
            RaisePropertyChanged(nameof(Foreground));
            RaisePropertyChanged(nameof(HasCustomForeground));
        }
        else
        {
            // Above 129 the text is black, else white; pure red at 125 gets white text.
            if (Brightness(color) > 129)
                Foreground = new SolidColorBrush(Colors.Black); // black foreground
            else
                Foreground = new SolidColorBrush(Colors.White); // white foreground
        }
    }

    public DVValueListItem(string value)
    {
        Value = value;
    }

    internal void ClearColors()
    {
        // Fields are reset directly rather than through the setters, so all five notifications are
        // raised explicitly below.
        _colors = null;
        _background = new SolidColorBrush(Colors.Transparent);
        _foreground = null;

        RaisePropertyChanged(nameof(SelectedForeColorItem));
        RaisePropertyChanged(nameof(Background));
        RaisePropertyChanged(nameof(Foreground));
        RaisePropertyChanged(nameof(HasCustomBackground));
        RaisePropertyChanged(nameof(HasCustomForeground));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void DoSelectAnotherColors()
    {
        Format format = new Format();
        var fillFontFormatDialog = new FontColorAndFillFormat(Background.Color, Foreground.Color);
        // Changes apply only when the dialog is confirmed, and only for the parts it reports as
        // modified; these setters do not run RecalcForeground.
        if (fillFontFormatDialog.ShowDialog() == true)
        {
            if (fillFontFormatDialog.IsFillModified)
            {
                Background = new SolidColorBrush(fillFontFormatDialog.FillColor);
            }

            if (fillFontFormatDialog.IsFontModified)
            {
                Foreground = new SolidColorBrush(fillFontFormatDialog.FontColor);
            }
        }
    }
}

/*
 * Holds one ink tool's preset brush list, the selected brush and the editing of its color, opacity
 * and width, and persists the list as JSON in application settings grouped by tool type. The
 * constructor loads the type's stored brushes and selects the first one, or the subclass default
 * when none are stored. Each edit creates a new immutable brush, puts it at the front of the list,
 * selects it and commits. A commit the editor accepts applies the brush and rewrites the stored
 * list. Opacity edits stay pending until CommitOpacity or a brush change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Color = System.Windows.Media.Color;
using System.Windows.Input;
using CommonServiceLocator;
using DocumentLibrary;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Serialization;
using OfficeSuite.Settings;
using MiraLor.Serialization;
using Prism.Commands;

namespace MiraLor.Controls;

[Serializable]
public sealed class PersistedBrush
{
    public int Color;
    public int Width;
    public bool Saved;
}

public sealed class PresetBrush
{
    public PresetBrush(InkBrushType type, Color color, int width, bool saved)
    {
        Type = type;
        Width = width;
        Color = color;
        Saved = saved;
    }

    public InkBrushType Type { get; }

    public Color Color { get; }

    public int Width { get; }

    public bool Saved { get; }

    /// <summary>
    /// Uses the color's text form, so brushes of the same color share an id.
    /// </summary>
    public string AutomationId
    {
        get => Color.ToString();
    }
}

/// <summary>
/// Stored form of one brush in the settings JSON; it keeps no type because the lists are grouped
/// under their tool type.
/// </summary>
public sealed class PersistedInkBrush
{
    public int Color { get; set; }
    public int Width { get; set; }
    public bool Saved { get; set; }
}

internal abstract class InkBrushViewModel : InkToolViewModel
{
    private PresetBrush brush;
    /// <summary>
    /// Pending opacity percentage; null means Opacity reads the selected brush's alpha.
    /// </summary>
    private int? opacity;

    public InkBrushViewModel(IInkEdit implementer, InkBrushType inkType)
        : base(implementer)
    {
        this.Brushes = new ObservableCollection<PresetBrush>(LoadBrushes(inkType));
        // The first stored brush becomes the selection; the default is selected without being
        // added to the list.
        this.brush = this.Brushes.FirstOrDefault() ?? this.DefaultBrush;
        this.DeleteBrushCommand = new DelegateCommand<PresetBrush>(DeleteBrush);
        this.ChooseBrushCommand = new DelegateCommand<PresetBrush>(ChooseBrush);
    }

    public ObservableCollection<PresetBrush> Brushes { get; private set; }

    public ICommand DeleteBrushCommand { get; }

    public ICommand ChooseBrushCommand { get; }

    public PresetBrush Brush
    {
        get => this.brush;
        set
        {
            // Null is ignored so the selection is never null; the callback given to SetProperty
            // clears the pending opacity and raises Opacity so it reads the new brush's alpha.
            if (value != null)
            {
                SetProperty(ref this.brush, value, () =>
                {
                    this.opacity = null;
                    NotifyPropertyChanged("Opacity");
                }, "Brush");
            }
        }
    }

    protected override void CommitTool()
    {
        // The editor's command decides whether the brush is accepted; only then is the list saved
        // and Brush raised, while the dependent properties are raised either way.
        if (Implementer.SetInkBrushCommand.CanExecute(Brush))
        {
            Implementer.SetInkBrushCommand.Execute(Brush);

            SaveBrushes();

            NotifyPropertyChanged("Brush");
        }

        NotifyPropertyChanged("CanReset");
        NotifyPropertyChanged("Color");
        NotifyPropertyChanged("Opacity");
        NotifyPropertyChanged("Width");
    }

    /// <summary>
    /// New brushes go to the front, the position SerializeBrushes always keeps.
    /// </summary>
    private void InsertBrush(PresetBrush brush)
    {
        this.Brushes.Insert(0, brush);
        ChooseBrush(brush);
    }

    public void DeleteBrush(PresetBrush brush)
    {
        this.Brushes.Remove(brush);

        // Deleting the selected brush selects the first saved one or the default, and that choice
        // commits; otherwise the shortened list is written at once.
        if (brush == this.Brush)
            ChooseBrush(this.Brushes.FirstOrDefault(b => b.Saved) ?? this.DefaultBrush);
        else
            SaveBrushes();

        NotifyPropertyChanged("HasSavedPens");
    }

    private void ChooseBrush(PresetBrush brush)
    {
        Brush = brush;
        Commit();
    }

    public bool HasSavedPens => this.Brushes.FirstOrDefault(b => b.Saved) != null;

    public override bool CanHaveColor => true;
    public override Color Color
    {
        // Alpha is dropped here; transparency is exposed only through Opacity.
        get => Color.FromRgb(Brush.Color.R, Brush.Color.G, Brush.Color.B);
        // Keeps the width and takes alpha from the current Opacity, including a pending value, in
        // a new unsaved brush.
        set => InsertBrush(new PresetBrush(Brush.Type, ToColorWithOpacity(value), Brush.Width, false));
    }

    public override bool CanHaveOpacity => true;
    public override int Opacity
    {
        // Percentage from alpha: 127 gives Math.Round(127 / 2.55) = Math.Round(49.8) = 50.
        get => this.opacity ?? FromAlpha(Brush.Color.A);
        set => SetProperty(ref this.opacity, value, "Opacity");
    }

    /// <summary>
    /// Integer math truncates: 50 gives 12750 / 100 = 127 and 100 gives 255, so these values
    /// round-trip with FromAlpha.
    /// </summary>
    private static byte ToAlpha(int opacity) => (byte)(opacity * 255 / 100);

    private static int FromAlpha(byte alpha) => ((int)Math.Round(alpha / 2.55)).Clamp(0, 255);

    /// <summary>
    /// Turns the pending opacity into a new brush; before this the Opacity edit changes only the
    /// shown value.
    /// </summary>
    public void CommitOpacity() => InsertBrush(new PresetBrush(Brush.Type, ToColorWithOpacity(Brush.Color), Brush.Width, false));

    private Color ToColorWithOpacity(Color c) => Color.FromArgb(ToAlpha(Opacity), c.R, c.G, c.B);

    public override bool CanHaveWidth => true;
    public override int Width
    {
        get => Brush.Width;
        set
        {
            // A width of 0 is ignored and the current brush stays selected.
            if (value != 0)
                InsertBrush(new PresetBrush(Brush.Type, Brush.Color, value, false));
        }
    }

    /// <summary>
    /// DefaultBrush builds a new brush on each read, so this compares width and color values, with
    /// opacity counted as part of the color.
    /// </summary>
    public override bool CanReset => DefaultBrush.Width != Brush.Width || DefaultBrush.Color != Brush.Color;
    public override ICommand Reset => new DelegateCommand(p => InsertBrush(DefaultBrush));

    public override bool CanSave => true;
    public override ICommand Save => new DelegateCommand(arg =>
    {
        // Brush still refers to the removed brush, since removing it from the list does not change
        // the selection; the first other brush with equal color and width is also removed, so the
        // saved copy inserted at the front replaces both.
        Brushes.Remove(Brush);

        var identical = Brushes.FirstOrDefault(b => b.Color.Equals(Brush.Color) && b.Width == Brush.Width);
        if (identical != null)
        {
            Brushes.Remove(identical);
        }

        InsertBrush(new PresetBrush(Brush.Type, Brush.Color, Brush.Width, true));

        NotifyPropertyChanged("HasSavedPens");
    });

    public ICommand Set => new DelegateCommand(arg => Commit());

    /// <summary>
    /// Reads every type's stored lists, replaces only this type's list and writes the whole
    /// dictionary back, leaving other tools' presets in place.
    /// </summary>
    private void SaveBrushes() => GetSettingsRepository().Write(settings =>
    {
        var allBrushes = GetAllPersistedBrushes();
        allBrushes[Brush.Type] = SerializeBrushes();

        settings.Brushes = allBrushes.SerializeToJson(JsonSourceGenerationContext.Default.DictionaryInkBrushTypeListPersistedInkBrush);
    });

    private static Dictionary<InkBrushType, List<PersistedInkBrush>> GetAllPersistedBrushes()
    {
        // When nothing is stored, starts from empty lists for the three brush types.
        return ReadPersistedBrushes() ?? new Dictionary<InkBrushType, List<PersistedInkBrush>>
        {
            { InkBrushType.Pen, new List<PersistedInkBrush>() },
            { InkBrushType.Highlighter, new List<PersistedInkBrush>() },
            { InkBrushType.CalligraphicPen, new List<PersistedInkBrush>() }
        };
    }

    private static Dictionary<InkBrushType, List<PersistedInkBrush>> ReadPersistedBrushes()
    {
        Dictionary<InkBrushType, List<PersistedInkBrush>> persistedBrushes = null;

        var settings = GetSettingsRepository().Read<IInkSettings>();
        if (settings.Brushes != null)
        {
            persistedBrushes = settings.Brushes.DeserializeFromJson<Dictionary<InkBrushType, List<PersistedInkBrush>>>(JsonSourceGenerationContext.Default.DictionaryInkBrushTypeListPersistedInkBrush);
        }

        return persistedBrushes;
    }

    /// <summary>
    /// Keeps the first brush, the latest inserted, then drops the unsaved brushes that precede the
    /// first saved one among the rest: A unsaved, B unsaved, C saved, D unsaved is stored as A, C,
    /// D.
    /// </summary>
    private List<PersistedInkBrush> SerializeBrushes() => Brushes.Count <= 0
        ? new List<PersistedInkBrush>()
        : new[] { Brushes.First() }.Concat(Brushes.Skip(1).SkipWhile(pb => !pb.Saved)).Select(SerializeBrush).ToList();

    private static PersistedInkBrush SerializeBrush(PresetBrush pb)
    {
        return new PersistedInkBrush
        {
            Color = ColorConverterHelper.ColorToInt(pb.Color),
            Width = pb.Width,
            Saved = pb.Saved
        };
    }

    private static IEnumerable<PresetBrush> LoadBrushes(InkBrushType inkType)
    {
        var allBrushes = GetAllPersistedBrushes();

        // A null stored list loads as no brushes.
        return allBrushes[inkType]?.Select(pb => DeserializeBrush(pb, inkType))
                                    ?? Enumerable.Empty<PresetBrush>();
    }

    private static PresetBrush DeserializeBrush(PersistedInkBrush pb, InkBrushType inkType)
    {
        // The stored int is reinterpreted as uint to rebuild the color; the type comes from the
        // caller, not from the record.
        return new PresetBrush(inkType, ColorConverterHelper.ColorFromInt((uint)pb.Color), pb.Width, pb.Saved);
    }

    /// <summary>
    /// Resolved through the service locator on each call.
    /// </summary>
    private static IApplicationSettingsRepository GetSettingsRepository() => ServiceLocator.Current.GetInstance<IApplicationSettingsRepository>();

    protected abstract PresetBrush DefaultBrush { get; }
}

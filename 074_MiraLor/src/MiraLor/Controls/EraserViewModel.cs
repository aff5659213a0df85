/*
 * Defines the eraser tool: a row view model for each eraser type, a preset value, and the tool
 * view model that sends the chosen type and width to the editor. Choosing a row sets Eraser, which
 * marks only that row as selected, and then commits. Committing builds a PresetEraser and executes
 * the editor's SetEraserCommand when the command accepts it. Color, opacity, save and reset are
 * turned off for this tool.
 */
using Prism.Commands;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DocumentLibrary;
using QuareFen.Wpf.Utils;

namespace MiraLor.Controls;

public class EraserTypeVm : ViewModelBase
{
    public EraserType Type { get; set; }

    private bool isSelected;
    public bool IsSelected
    {
        get => isSelected;
        set => SetProperty(ref isSelected, value, nameof(IsSelected));
    }

    // Pascal-cased EraserType name, used to derive a stable per-row
    // AutomationId. e.g. ERASER_PRECISE -> EraserPrecise.
    public string AutomationId => Pascal(Type.ToString()) + "Item";

    /// <summary>
    /// Splits on underscores, drops empty parts, and uppercases the first letter of each part while
    /// lowercasing the rest. For example, ERASER_SUBPATH becomes EraserSubpath, which gives the
    /// AutomationId "EraserSubpathItem".
    /// </summary>
    private static string Pascal(string screamingSnake) =>
        string.Concat(screamingSnake.Split('_')
                    .Where(part => part.Length > 0)
                    .Select(part => char.ToUpperInvariant(part[0]) + part[1..].ToLowerInvariant()));
}

// Preset value carried to SetEraserCommand.
public sealed class PresetEraser
{
    public EraserType Type;
    public int Width;
}

internal class EraserViewModel : InkToolViewModel
{
    /// <summary>
    /// The default width of 12 is one of the InkToolWidths choices.
    /// </summary>
    private int width = 12;

    private EraserTypeVm eraser;
    public EraserTypeVm Eraser
    {
        get => eraser;
        set
        {
            SetProperty(ref eraser, value, Commit);
            // After the update, only the row equal to value is selected; a value not in the list
            // clears every row.
            foreach (var myErasers in Erasers)
            {
                myErasers.IsSelected = myErasers == value;
            }
        }
    }

    /// <summary>
    /// The rows are created once for each view model, and the first row starts selected to match
    /// the constructor's default.
    /// </summary>
    public IEnumerable<EraserTypeVm> Erasers { get; } =
    [
        new EraserTypeVm { Type = EraserType.ERASER_PRECISE, IsSelected = true },
        new EraserTypeVm { Type = EraserType.ERASER_SUBPATH },
    ];

    public EraserViewModel(IInkEdit implementer)
        : base(implementer)
    {
        // The field is assigned directly, which bypasses the setter, so construction neither
        // commits nor changes row selection.
        eraser = Erasers.First();
        SelectEraserCommand = new DelegateCommand<EraserTypeVm>(SelectEraser);
    }

    public ICommand SelectEraserCommand { get; }

    public override bool CanHaveWidth => true;

    public override int Width
    {
        get => width;
        set => SetProperty(ref width, value, Commit);
    }

    protected override void CommitTool()
    {
        var cmd = Implementer.SetEraserCommand;
        var preset = new PresetEraser { Type = Eraser.Type, Width = Width };
        // The preset is executed only when the editor's command reports it can run with it.
        if (cmd.CanExecute(preset))
            cmd.Execute(preset);
    }

    public override bool CanHaveColor => false;

    public override System.Windows.Media.Color Color { get; set; }

    public override bool CanHaveOpacity => false;
    public override int Opacity { get; set; }

    public override bool CanSave => false;

    public override ICommand? Save => null;

    public override bool CanReset => false;
    public override ICommand? Reset => null;

    public ICommand Erase => new DelegateCommand(_ => Commit());

    /// <summary>
    /// Commit raises InkToolCommitted, which makes the eraser the current tool in InkEditViewModel.
    /// </summary>
    private void SelectEraser(EraserTypeVm selectedEraser)
    {
        Eraser = selectedEraser;
        Commit();
    }
}

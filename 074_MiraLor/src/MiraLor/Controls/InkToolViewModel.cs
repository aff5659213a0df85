/*
 * An abstract base for ink tools: derived classes state which of color, opacity, width, reset and
 * save apply, and they implement CommitTool. Commit applies the tool and then raises
 * InkToolCommitted so that the owner can mark the tool as current.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using DocumentLibrary;
using MiraLor.Utils;

namespace MiraLor.Controls;

internal abstract class InkToolViewModel : BaseInkPropertiesViewModel
{
    public InkToolViewModel(IInkEdit implementer)
        : base(implementer)
    {
    }

    public IEnumerable<int> InkToolWidths => [4, 8, 12, 16, 20];
    public abstract bool CanHaveColor { get; }
    public abstract System.Windows.Media.Color Color { get; set; }

    public abstract bool CanHaveOpacity { get; }
    public abstract int Opacity { get; set; }

    public abstract bool CanHaveWidth { get; }
    public abstract int Width { get; set; }

    public abstract bool CanReset { get; }
    public abstract ICommand? Reset { get; }

    public abstract bool CanSave { get; }
    public abstract ICommand? Save { get; }

    /// <summary>
    /// Asks the editor to select objects and then commits this tool, which also makes it current.
    /// </summary>
    public ICommand SelectObject => new DelegateCommand(arg =>
    {
        Implementer.SelectObjects();
        Commit();
    });

    public void Commit()
    {
        // The tool is applied before the event is raised, so listeners see it already applied.
        CommitTool();
        InkToolCommitted?.Invoke(this, EventArgs.Empty);
    }

    protected abstract void CommitTool();

    public EventHandler InkToolCommitted;

    private bool isSelected;

    public bool IsSelected
    {
        get => isSelected;
        set => SetProperty(ref isSelected, value, nameof(IsSelected));
    }
}

/*
 * Owns one view model for each ink tool and tracks which tool is current. Each tool's
 * InkToolCommitted handler deselects the previous current tool and selects the sender, so
 * committing any tool makes it current. The pen is committed during construction and becomes the
 * starting tool. A RequestContinue from the editor commits whichever tool is current again.
 */
using System.Windows.Media;
using Prism.Commands;
using System.Collections.Generic;
using Prism.Mvvm;
using System.Windows;
using FileFormatWrapper;

namespace MiraLor.Controls;

internal class InkEditViewModel : BaseInkPropertiesViewModel
{
    public InkBrushViewModel Pen { get; }

    public InkBrushViewModel Highlighter { get; }

    public InkBrushViewModel CalligraphicPen { get; }

    public EraserViewModel Eraser { get; }

    public SelectObjectsViewModel SelectObjects { get; }

    private InkToolViewModel? currentTool;
    public InkToolViewModel? CurrentTool
    {
        get => currentTool;
        set => SetProperty(ref currentTool, value);
    }

    public InkEditViewModel(IInkEdit implementer)
        : base(implementer)
    {
        Pen = new PenBrushViewModel(implementer);
        Highlighter = new HighlighterBrushViewModel(implementer);
        CalligraphicPen = new CalligraphicPenBrushViewModel(implementer);
        Eraser = new EraserViewModel(implementer);
        SelectObjects = new SelectObjectsViewModel(implementer);

        //List of all available tools
        InkToolViewModel[] availableToolsList = [ Pen, Highlighter, CalligraphicPen, Eraser, SelectObjects ];
        // The handlers must be attached before Pen.Commit below, because that call relies on them
        // to set CurrentTool.
        foreach(var tool in availableToolsList)
        {
            tool.InkToolCommitted += (s, e) =>
            {
                if(CurrentTool != null)
                    CurrentTool.IsSelected = false;

                CurrentTool = s as InkToolViewModel;

                if(CurrentTool != null)
                    CurrentTool.IsSelected = true;
            };
        }

        Pen.Commit();

        // Nothing is committed when no tool is current.
        implementer.RequestContinue += (s, e) => CurrentTool?.Commit();
    }
}

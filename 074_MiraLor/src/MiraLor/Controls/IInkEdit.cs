/*
 * Ink editing contract: write-only brush and eraser presets, each paired with a command, plus a
 * continue-request event.
 */
using System;
using System.Windows.Input;

namespace MiraLor.Controls;

public interface IInkEdit
{
    PresetBrush InkBrush { set; }
    ICommand SetInkBrushCommand { get; }
    PresetEraser Eraser { set; }
    ICommand SetEraserCommand { get; }
    event EventHandler RequestContinue;
    void SelectObjects();
}

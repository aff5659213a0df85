/*
 * Holds one bindable feature entry: an id string taken from an ExtraAction value, the command that
 * runs the feature, its group name, and an IsPinned flag that raises change notification when it
 * changes.
 */
using MiraLor.Utils;
using PDFCommon;
using System.Windows;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;
using OfficeSuite.Localization;

namespace PDFEditorApp.ViewModels;

public class FeatureItem : Prism.Mvvm.BindableBase
{
    private bool isPinned;

    public FeatureItem(ExtraAction id, ICommand command, string group)
    {
        Id = id.ToString();
        Command = command;
        Group = group;
    }

    public string Id { get; }

    public ICommand Command { get; }

    public string Group { get; }

    public bool IsPinned
    {
        get => isPinned;
        set => SetProperty(ref isPinned, value);
    }
}

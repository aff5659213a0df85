/*
 * Two plain data holders for dialogs. One keeps a dialog's type, owner window, payload and OK
 * action; the other carries the options for browsing to a cell reference.
 */
using System;
using System.Windows;
using Spreadsheet.Dialogs;

namespace Spreadsheet.Services;

internal class DialogData
{
    internal Type dialog_type;

    internal Window? parent;

    internal object data;

    /// <summary>What the reopened dialog does when it closes with OK (the caller's apply).</summary>
    internal Action<Window> apply;
}

internal class BrowseForReferenceDialogParameters
{
    internal string Title
    {
        get;
        set;
    }

    internal string FieldText
    {
        get;
        set;
    }

    private BrowseForReferenceMode mode;
    internal BrowseForReferenceMode Mode
    {
        get => mode;
        set => mode = value;
    }

    internal bool Use3DReferences
    {
        get; set;
    }

    /// <summary>
    /// Null means no explicit choice has been made, so the getter falls back to a rule based on
    /// Mode.
    /// </summary>
    private bool? resolveNames = null;
    internal bool ResolveNames
    {
        // Unless set explicitly, names are resolved in every mode except AbsoluteFull. Once a
        // value is assigned it wins, whatever Mode becomes later.
        get => resolveNames ?? (mode != BrowseForReferenceMode.AbsoluteFull);
        set => resolveNames = value;
    }

    internal bool IsBrowseButtonVisible
    {
        get; set;
    } = true;
}

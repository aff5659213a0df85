/*
 * Declares theme support for a document. It has two events typed as UndoRedoEventHandler, an
 * edit-enabled flag, asynchronous applying and creating of themes from paths, and a synchronous
 * listing of document themes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiraLor.ViewModels;

public interface IThemeable
{
    event UndoRedoEventHandler DocumentThemeChanged;

    event UndoRedoEventHandler DocumentThemeSelectionChanged;

    bool IsEditEnabled { get; }

    Task ApplyThemeAsync(string filePath);

    Task<ThemeInfoViewModelBase> CreateThemeAsync(string themePath);

    IEnumerable<ThemeInfoViewModelBase> GetThemesFromDocument();
}

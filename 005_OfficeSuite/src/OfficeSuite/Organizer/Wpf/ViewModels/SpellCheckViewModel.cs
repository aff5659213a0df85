using System.Collections.Generic;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.SpellCheck;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.ViewModels;

/// <summary>
/// The spell check of an editor (a message, a signature, an event's description): it detects the languages of the
/// editor's content, which the editor hands over as its content provider.
/// </summary>
public class SpellCheckViewModel : BindableBase
{
    private readonly ILanguageIdentification languageIdentification;

    public SpellCheckViewModel(ILanguageIdentification languageIdentification)
    {
        this.languageIdentification = languageIdentification;
    }

    public IContentProvider ContentProvider { get; set; }

    /// <summary>
    /// The languages found in the content; none while no editor is attached.
    /// </summary>
    public async Task<List<string>> DetectLanguageAsync() =>
        ContentProvider is { } contentProvider
            ? await languageIdentification.DetectLanguageAsync(await contentProvider.GetContentAsync())
            : new List<string>();
}

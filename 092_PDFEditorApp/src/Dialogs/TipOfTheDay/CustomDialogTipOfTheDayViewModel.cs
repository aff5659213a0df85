/*
 * Base for tips that open their own dialog. It gives the base tip empty texts, no items and false,
 * and leaves ShowDialog to subclasses.
 */
using System.Linq;
using MiraLor.Controls.Dialogs.TipOfTheDay;

namespace PDFEditorApp.Dialogs.TipOfTheDay;

internal abstract class CustomDialogTipOfTheDayViewModel : TipOfTheDayViewModel
{
    protected CustomDialogTipOfTheDayViewModel()
        : base(string.Empty, string.Empty, string.Empty, string.Empty, Enumerable.Empty<string>(), false)
    {
    }

    internal abstract void ShowDialog();
}

/*
 * Opens the dialogs that the HTML editor and viewer need. A save-file dialog goes through the
 * input/output service with a localized title. The link dialogs open a modal HyperlinkWindow owned
 * by the given window, and its resulting text and address are returned as a tuple. Edit and insert
 * differ only in the dialog type and in the default text used when the insert text is null.
 */
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Cef.Interfaces;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.ViewModels;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Windows.Services;

internal class HtmlEditorDialogService : IHtmlEditorDialogService, IHtmlViewerDialogService
{
    private readonly IInputOutputService inputOutputService;

    public HtmlEditorDialogService(IInputOutputService inputOutputService)
    {
        this.inputOutputService = inputOutputService;
    }

    public string SaveFileDialog(string fileName, FileExtensions filter, int? index)
        => inputOutputService.SaveFileDialog(null, fileName, OfficeStrings.OSM_SaveImageAsTitle, filter, index);

    public (string text, string address) ShowEditLinkDialog(Window owner, string text, string address, bool canChangeText, out bool isTextEdited)
    {
        HyperlinkViewModel? hyperlinkViewModel = new HyperlinkWindow()
        {
            Owner = owner
        }.Execute(text, address, canChangeText, HyperlinkDialogType.Edit, out isTextEdited);

        // When Execute returns no view model, both tuple elements are null. isTextEdited is still
        // whatever Execute set.
        return (hyperlinkViewModel?.DisplayText, hyperlinkViewModel?.Url);
    }

    public (string text, string address) ShowInsertLinkDialog(Window owner, string text, string address, bool canChangeText, out bool isTextEdited)
    {
        HyperlinkViewModel? hyperlinkViewModel = new HyperlinkWindow()
        {
            Owner = owner
        }.Execute(text ?? OfficeStrings.OSM_LinkTextDocumentSelection, address, canChangeText, HyperlinkDialogType.Insert, out isTextEdited);

        return (hyperlinkViewModel?.DisplayText, hyperlinkViewModel?.Url);
    }
}

/*
 * Backs the dialog that creates or edits a link annotation. OnDialogOpened takes the annotation,
 * page count, flow data and analytics object from the parameters. It fills the bound properties
 * from the existing annotation, or with defaults for a new one. Apply validates the input, writes
 * the action and appearance back to that same annotation object, and closes the dialog with an
 * EmptyDialogResult; Cancel closes it with null. A new link gets either a web address or a page
 * target, while an existing link gets the action sequence edited through ActionsViewModel.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using MiraLor;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using PDF;
using PDF.Controls.Annotations;
using PDFCommon;
using PDFCommon.Bookmarks.ViewModels;
using PDFCommon.Controls;
using PDFEditorApp.Dialogs.Parameters;
using OfficeSuite.Localization;
using LinkAnnotationView = PDF.Controls.Annotations.LinkAnnotationView;
using HighlightStyle = PDF.AnnotationHighlightMode;

namespace PDFEditorApp.ViewModels;

internal class EditLinkDialogViewModel : DialogAware
{
    /// <summary>
    /// Copied once from InsertAreaHandlerBase when the instance is built; only the new-link branch
    /// of OnDialogOpened reads it.
    /// </summary>
    private Color DefaultBorderColor = InsertAreaHandlerBase.DefaultBorderColor;
    private readonly PdfDocumentViewModel documentModel;
    private byte opacity;
    private bool isVisibleRectangle;
    private bool isNew;
    private double strokeWidth;
    private LinkAnnotationView linkAnnotationView;
    private HighlightStyle highlightStyle;
    private LineStyle borderStyle;
    private Color? borderColor;
    private bool isGotoPage;
    private string webPage;
    private string destinationPage;
    private int totalPages;
    private AddLinkUserFlowData userFlowData;
    private IGA4Analytics ga4Analytics;

    /// <summary>
    /// strokeWidth is set through the field, so no change notification is raised for it here.
    /// documentModel is taken from whichever document is active at construction, not when the
    /// dialog opens.
    /// </summary>
    public EditLinkDialogViewModel(ILogger logger)
    {
        strokeWidth = 1;
        Opacity = 255;
        DestinationPage = "1";

        // Each command casts its parameter directly, so the view must pass a double, LineStyle or
        // AnnotationHighlightMode. Any other type throws InvalidCastException.
        SetBorderWidthCommand = new Prism.Commands.DelegateCommand<object>(arg => StrokeWidth = (double)arg);
        SetBorderStyleCommand = new Prism.Commands.DelegateCommand<object>(arg => BorderStyle = (LineStyle)arg);
        SetHighlightStyleCommand = new Prism.Commands.DelegateCommand<object>(arg => Highlight = (HighlightStyle)arg);
        CancelCommand = new DelegateCommand(Cancel);
        ApplyCommand = new DelegateCommand(Apply);
        documentModel = PDFApplication.ActivePdfDocumentViewModel;
    }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        // Parameters of any other type are ignored, which leaves the constructor defaults in place
        // and linkAnnotationView null.
        if (parameters is EditLinkDialogParameters editLinkDialogParameters)
        {
            linkAnnotationView = editLinkDialogParameters.Annotation;
            totalPages = editLinkDialogParameters.TotalPagesCount;
            userFlowData = editLinkDialogParameters.UserFlowData;
            ga4Analytics = editLinkDialogParameters.Ga4Analytics;
            // OfPages has no setter and is computed from totalPages, so its change must be raised
            // by hand once the count is known.
            RaisePropertyChanged(nameof(OfPages));

            IsNew = linkAnnotationView.IsNewAnnotation;
            if (!IsNew)
            {
                // Visibility is inferred from the width. A width of 0 shows as a hidden rectangle,
                // and the StrokeWidth assignment that follows overwrites any width of 1 that the
                // IsVisibleRectangle setter may have forced.
                IsVisibleRectangle = linkAnnotationView.BorderWidth > 0;
                StrokeWidth = linkAnnotationView.BorderWidth;
                BorderColor = linkAnnotationView.Color;
                Opacity = linkAnnotationView.AnnotationOpacity;
                // Every border style other than Solid or Underline is shown as LineStyle.None.
                if (linkAnnotationView.BorderStyle == AnnotationBorderStyle.Solid)
                {
                    BorderStyle = LineStyle.Solid;
                }
                else if (linkAnnotationView.BorderStyle == AnnotationBorderStyle.Underline)
                {
                    BorderStyle = LineStyle.Underlined;
                }
                else
                {
                    BorderStyle = LineStyle.None;
                }

                // This is the only place ActionsViewModel is assigned. Apply's edit branch depends
                // on it, so it exists only for annotations that are not new.
                ActionsViewModel = new ActionsControlViewModel(linkAnnotationView.Action, documentModel.Document.Document);
                Highlight = linkAnnotationView.HighlightMode;
            }
            else
            {
                // Defaults for a new link: a visible 1-wide rectangle in the default color,
                // inverted highlight and full opacity.
                IsVisibleRectangle = true;
                StrokeWidth = 1;
                BorderColor = DefaultBorderColor;
                Highlight = HighlightStyle.Invert;
                Opacity = 255;
            }
        }
    }

    public ActionsControlViewModel ActionsViewModel
    {
        get;
        private set;
    }

    public byte Opacity
    {
        get => opacity;
        set => SetProperty(ref opacity, value);
    }

    public HighlightStyle Highlight
    {
        get => highlightStyle;
        set => SetProperty(ref highlightStyle, value);
    }

    public LineStyle BorderStyle
    {
        get => borderStyle;
        set => SetProperty(ref borderStyle, value);
    }

    public Color? BorderColor
    {
        get => borderColor;
        set => SetProperty(ref borderColor, value);
    }

    /// <summary>
    /// Turning the rectangle on while the width is 0 raises the width to 1, so a visible border
    /// never starts with zero width.
    /// </summary>
    public bool IsVisibleRectangle
    {
        get => isVisibleRectangle;
        set
        {
            if (SetProperty(ref isVisibleRectangle, value))
            {
                if (value && StrokeWidth == 0)
                {
                    StrokeWidth = 1;
                }
            }
        }
    }

    public bool IsNew
    {
        get => isNew;
        set => SetProperty(ref isNew, value);
    }

    public ICommand AddOrEditCommand
    {
        get;
    }

    public double StrokeWidth
    {
        get => strokeWidth;
        set => SetProperty(ref strokeWidth, value);
    }

    public string WebPage
    {
        get => webPage;
        set => SetProperty(ref webPage, value);
    }

    public string DestinationPage
    {
        get => destinationPage;
        set
        {
            // IsPageInvalid is derived from this value, so it is re-raised only when the text
            // actually changes.
            if (SetProperty(ref destinationPage, value))
            {
                RaisePropertyChanged(nameof(IsPageInvalid));
            }
        }
    }
    public bool IsGotoPage
    {
        get => isGotoPage;
        set => SetProperty(ref isGotoPage, value);
    }

    /// <summary>
    /// Checks only that the text parses as an integer. For example, "0" or "999" count as valid
    /// here, and Apply then rejects them by range.
    /// </summary>
    public bool IsPageInvalid
    {
        get
        {
            return !int.TryParse(DestinationPage, out _);
        }
    }

    public string OfPages
    {
        get
        {
            // The localized template receives the total page count as its single argument.
            return string.Format(LocalizersRegistry.Localize("GotoPageOf"), totalPages);
        }
    }

    public ICommand SetBorderWidthCommand
    {
        get;
    }

    public ICommand SetHighlightStyleCommand
    {
        get;
    }

    public ICommand SetBorderStyleCommand
    {
        get;
    }

    public ICommand ApplyCommand
    {
        get;
    }

    public ICommand CancelCommand
    {
        get;
    }

    private void Apply(object obj)
    {
        // Analytics are recorded on every Apply attempt, including attempts that fail validation
        // below and keep the dialog open.
        ga4Analytics.TrackAddLinkLaunch(userFlowData);
        if (IsNew)
        {
            if (!isGotoPage)
            {
                if (!string.IsNullOrEmpty(webPage))
                {
                    // The address is passed through AdjustUrlDefaultScheme before it becomes the
                    // link action. An empty address shows an error and keeps the dialog open.
                    string page = PDFCommon.Utils.Utils.AdjustUrlDefaultScheme(webPage);
                    linkAnnotationView.SetAction(page);
                }
                else
                {
                    ShowInvalidLinkErrorMessage();
                    return;
                }
            }
            else
            {
                // The page number the user types starts at 1, but the action index starts at 0.
                // With 10 pages, "3" becomes SetAction(2), while "11", "0" or "abc" show the error
                // instead.
                if (int.TryParse(DestinationPage, out var page) && page >= 1 && page <= totalPages)
                {
                    linkAnnotationView.SetAction(page - 1);
                }
                else
                {
                    ShowPageNumberErrorMessage();
                    return;
                }
            }
        }
        else
        {
            linkAnnotationView.SetAction(ActionsViewModel.ActionSequence, documentModel.Document.Document);
        }
        // The highlight mode is written in both branches, whether the link is new or existing.
        linkAnnotationView.HighlightMode = Highlight;

        // A hidden rectangle is stored as width 0 with no color. Opacity and border style are left
        // as they were on the annotation.
        if (!IsVisibleRectangle)
        {
            linkAnnotationView.BorderWidth = 0;
            linkAnnotationView.Color = null;
        }
        else
        {
            linkAnnotationView.Color = BorderColor;
            linkAnnotationView.BorderWidth = StrokeWidth;
            // The width is written first and then zeroed for None. Because None sets no
            // AnnotationBorderStyle, the annotation keeps its previous border style with zero
            // width.
            if (BorderStyle == LineStyle.None)
            {
                linkAnnotationView.BorderWidth = 0;
            }

            if (BorderStyle == LineStyle.Solid)
            {
                linkAnnotationView.BorderStyle = AnnotationBorderStyle.Solid;
            }

            if (BorderStyle == LineStyle.Underlined)
            {
                linkAnnotationView.BorderStyle = AnnotationBorderStyle.Underline;
            }

            linkAnnotationView.AnnotationOpacity = Opacity;
        }

        // Closing with EmptyDialogResult tells the caller the link was applied, whereas Cancel
        // closes with null.
        RaiseRequestClose(new EmptyDialogResult());
    }
        
    private void ShowPageNumberErrorMessage()
    {
        // The rejected text is inserted into the localized message.
        GaldeTix.Show(string.Format(LocalizersRegistry.Localize("InvalidPageNumberMessage"), DestinationPage),
            LocalizersRegistry.Localize("BookmarkGoToActionDialogTitle"));
    }

    private void ShowInvalidLinkErrorMessage()
    {
        GaldeTix.Show(LocalizersRegistry.Localize("EditUrl_EmptyUrl"),
            LocalizersRegistry.Localize("BookmarkWebLinkDialogTitle"));
    }

    private void Cancel(object obj)
    {
        RaiseRequestClose(null);
    }
}

/*
 * Bundles what the read-mode window receives from its caller: an OfficeWindowViewModel, a content
 * object, an event aggregator, a title and a current page number.
 * PdfDialogService.ShowReadModeWindow passes it unchanged to ShowWindow.
 */
using QuareFen.Framework.Wpf.DialogService;
using Prism.Events;
using MiraLor.ViewModels;

namespace PDFCommon.DialogServices.Parameters
{
    public class ReadModeWidnowParameters : IDialogParameters
    {
        public ReadModeWidnowParameters(OfficeWindowViewModel windowViewModel, object content, IEventAggregator messenger, string title, int currentPage)
        {
            WindowViewModel = windowViewModel;
            Content = content;
            Messenger = messenger;
            Title = title;
            CurrentPage = currentPage;
        }

        public OfficeWindowViewModel WindowViewModel { get; }
        public object Content { get; }
        public IEventAggregator Messenger { get; }
        public string Title { get; }
        public int CurrentPage { get; }
    }
}

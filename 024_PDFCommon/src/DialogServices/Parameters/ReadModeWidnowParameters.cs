/*
 * Gives the read mode window its window view model, the content to show, an event aggregator for
 * messaging, a title and the page to start at. Every value is stored as given, with no null
 * checks.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.ViewModels;
using Prism.Events;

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

/*
 * Provides asynchronous recipient suggestions to a Telerik autocomplete box. The synchronous
 * FindMatchingItems call always returns an empty sequence. For non-empty text it starts
 * SearchAsync, which queries IRecipientSuggestions and hands the matches back in two ways: the
 * ItemsFound event, queued on the dispatcher, and the Items collection. A running flag makes calls
 * that arrive during a search return empty without starting another one. RemoveItemCommand adds an
 * address to the application's ignored list and drops it from Items.
 */
namespace OfficeSuite.Organizer.Wpf.Behaviors
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Microsoft.Xaml.Behaviors;
    using Framework;
    using Prism.Commands;
    using Wpf.Enums;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Primitives;
    using Organizer.Core;
    using Organizer.Core.Interfaces;
    using Organizer.Wpf.Core;
    using Organizer.Wpf.Interfaces;
    using Organizer.Wpf.ViewModels;


    public class MatchingEmailAddressesFilteringAsyncBehavior :
        Behavior<UIElement>, IFilteringBehavior, IAsyncItemSearch, IValueRetriever, IDisposable
    {
        /// <summary>
        /// Cleared and refilled with the latest matches after each successful search;
        /// RemoveItemCommand also removes entries from it.
        /// </summary>
        public ObservableCollection<RecipientViewModel> Items { get; } = new ObservableCollection<RecipientViewModel>();

        private readonly ILogger logger;
        private readonly IApplication application;
        /// <summary>
        /// Replaced at the start of each search, after the previous source has been cancelled and
        /// disposed.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// Set synchronously in SearchAsync before its first await, so it is already true when
        /// FindMatchingItems returns; reset in the finally block.
        /// </summary>
        private bool running;

        public event EventHandler<AsyncItemSearchEventArgs> ItemsFound;

        public MatchingEmailAddressesFilteringAsyncBehavior(ILogger logger, IApplication application)
        {
            this.logger = logger;
            this.application = application;

            RemoveItemCommand = new DelegateCommand<IEmailAddress>(OnRemoveItemCommandExecuted);
        }

        /// <summary>
        /// Stores the address with a null name as ignored, then removes the matching view model.
        /// Any exception is logged and not rethrown, so the command never faults the UI.
        /// </summary>
        private void OnRemoveItemCommandExecuted(IEmailAddress emailAddress)
        {
            try
            {
                if (emailAddress != null)
                {
                    application.AddIgnoredEmailAddresses(new[] { new EmailAddress { Name = null, Address = emailAddress.Address } });
                    RemoveMailAddressViewModel(emailAddress);
                }
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }
        }

        /// <summary>
        /// Parameterless form resolves the logger and application from the service locator, so the
        /// behavior can be created without arguments, for example from XAML.
        /// </summary>
        public MatchingEmailAddressesFilteringAsyncBehavior()
            : this(CommonServiceLocator.ServiceLocator.Current.GetInstance<ILogger>(), CommonServiceLocator.ServiceLocator.Current.GetInstance<IApplication>())
        {
        }

        public void Dispose()
        {
        }

        public void FindItems(Predicate<object> match)
        {
        }

        public IEnumerable<object> FindMatchingItems(string searchText, IList items, IEnumerable<object> escapedItems, string textSearchPath,
            TextSearchMode textSearchMode)
        {
            if (!running)
            {
                // Empty text skips the search and reports an empty result. A null value does not
                // equal string.Empty, so it goes on to SearchAsync.
                if (searchText == string.Empty)
                {
                    // InvokeAsync queues the event, so listeners receive it only after this method
                    // has returned.
                    Application.Current.Dispatcher.InvokeAsync(() => ItemsFound?.Invoke(this,
                        new AsyncItemSearchEventArgs(new List<object>())));

                    return Enumerable.Empty<object>();
                }

                // The search ends later, on this thread; it catches and logs its own failures.
                _ = SearchAsync(searchText);
            }

            return Enumerable.Empty<object>();
        }

        /// <summary>
        /// Searches the recipients for the text and hands the matches over through ItemsFound and
        /// Items.
        /// </summary>
        private async Task SearchAsync(string searchText)
        {
            try
            {
                running = true;

                var recipientSuggestions = CommonServiceLocator.ServiceLocator.Current
                    .GetInstance<IRecipientSuggestions>();
                // Cancels the token of any earlier search before a new source is created for this
                // one.
                cts?.Cancel();
                cts?.Dispose();
                cts = new CancellationTokenSource();
                // Awaited, not waited for: the search's continuation runs on the calling (UI)
                // thread, where the recipient sources read the accounts. A fault or
                // cancellation surfaces here and is logged by the catch below.
                var filteredAllMatchedAddresses = (await recipientSuggestions
                    .SearchAsync(searchText, RecipientType.All, cts.Token))
                    .Select(r => new RecipientViewModel(r)).ToList();
                // The event is only queued here, so Items below is refilled on this thread before
                // listeners see ItemsFound.
                Application.Current.Dispatcher.InvokeAsync(() => ItemsFound?.Invoke(this,
                    new AsyncItemSearchEventArgs(filteredAllMatchedAddresses)));

                Items.Clear();
                foreach (var recipient in filteredAllMatchedAddresses)
                {
                    Items.Add(recipient);
                }
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }
            finally
            {
                // Cleared even after a logged failure, so the next FindMatchingItems call can
                // search again.
                running = false;
            }
        }

        /// <summary>
        /// Both Name and Address must match the argument, and only the first such entry is removed.
        /// </summary>
        private void RemoveMailAddressViewModel(IEmailAddress viewModel)
        {
            var itemToRemove = Items?.Where(x => x.Name == viewModel.Name && x.Address == viewModel.Address).FirstOrDefault();
            if (itemToRemove != null)
            {
                Items.Remove(itemToRemove);
            }
        }

        /// <summary>
        /// Returns null for every item.
        /// </summary>
        public object GetValue(object item)
        {
            return null;
        }

        public ICommand RemoveItemCommand { get; }
    }
}

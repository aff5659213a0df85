/*
 * Acts as a Telerik autocomplete search behavior that looks up email addresses through the
 * IEmailDataService taken from the service locator. FindMatchingItems runs the query at once with
 * the OR operator and returns an empty sequence right away. It then reports the found addresses
 * later through ItemsFound, so a listener must subscribe to that event to see any matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Primitives;

namespace OfficeSuite.Calendar.Wpf.Behaviors
{
    public class SearchEmailAddressesAsyncBehavior : IFilteringBehavior, IAsyncItemSearch, IValueRetriever, IDisposable
    {
        public void Dispose()
        {
        }

        public event EventHandler<AsyncItemSearchEventArgs> ItemsFound;


        public IEnumerable<object> FindMatchingItems(string searchText, IList items, IEnumerable<object> escapedItems, string textSearchPath, TextSearchMode textSearchMode)
        {
            var emailDataService = ServiceLocator.Current.GetInstance<IEmailDataService>();
            var result = emailDataService.GetEmailAddresses(searchText, LogicalOperator.OR);
            // InvokeAsync queues the event on the application dispatcher, so handlers run on the
            // UI thread after FindMatchingItems has already returned its empty result.
            Application.Current.Dispatcher.InvokeAsync(() => { ItemsFound?.Invoke(this, new AsyncItemSearchEventArgs(result)); });
            return Enumerable.Empty<object>();
        }

        public object GetValue(object item)
        {
            // Always yields null for any item.
            return null;
        }

        public void FindItems(Predicate<object> match)
        {
        }
    }
}

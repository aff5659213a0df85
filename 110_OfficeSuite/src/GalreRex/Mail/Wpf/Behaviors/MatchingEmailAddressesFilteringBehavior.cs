/*
 * Suggests e-mail addresses for a Telerik auto-complete filter by searching the stored addresses
 * of every account for names or addresses that match the typed text. Results are not returned from
 * the call; they are raised through ItemsFound on the UI dispatcher. The return value is always
 * empty, and the other interface members do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using GalreRex.Mail.Core;
using GalreRex.Mail.Wpf.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Primitives;

namespace GalreRex.Mail.Wpf.Behaviors
{
    //These are overriding the default AsyncFilteringBehaviour to make it use the search methods we need, specific to mail addresses.
    public class MatchingEmailAddressesFilteringBehavior : IFilteringBehavior
    {
        public event EventHandler<AsyncItemSearchEventArgs> ItemsFound;
        public void Dispose() { }
        public void FindItems(Predicate<object> match) { }
        /// <summary>
        /// Only searchText is used; items, escapedItems, textSearchPath and textSearchMode are
        /// ignored. The accounts are searched one after another on the calling thread.
        /// </summary>
        public IEnumerable<object> FindMatchingItems(string searchText, IList items, IEnumerable<object> escapedItems, string textSearchPath, TextSearchMode textSearchMode)
        {
           var app = ServiceLocator.Current.GetInstance<IApplication>();
           var mailAccounts = app.Accounts;
           var allMatchedAddresses = new List<MailMessageAddressViewModel>();

           foreach (var account in mailAccounts)
           {
               var acctInstance = app.GetMailAccount(account);
               var filterOptions = new FilterOptions
               {
                   Filter = searchText,
                   FilterColumns = GalreRex.Mail.Core.Enums.FilterColumns.AddressName | GalreRex.Mail.Core.Enums.FilterColumns.AddressAddress,
                   LogicalOperator = GalreRex.Mail.Common.Enums.LogicalOperator.Or
               };
               
               foreach (var matchedViewModel in acctInstance.SearchMailAddresses(filterOptions)
                   .Select(address => new MailMessageAddressViewModel
                   {
                       Name = address.Name,
                       Address = address.Address,
                       IsValid = true
                   }).ToList())
               {
                   //Check for dups before adding to first list.
                   if (!allMatchedAddresses.Any(x => x.Address == matchedViewModel.Address && x.Name == matchedViewModel.Name))
                   {
                       allMatchedAddresses.Add(matchedViewModel);
                   }
               }
           }
           //Wrap in Application.Current.Dispatcher to EXPLICITLY run on the UI thread. If this isn't wrapped it sometimes doesn't update the UI properly.
           Application.Current.Dispatcher.InvokeAsync(()=>ItemsFound?.Invoke(this, new AsyncItemSearchEventArgs(allMatchedAddresses)));
           // The collected list is delivered later by the queued dispatcher call, so callers must
           // listen to ItemsFound to get any results.
           return Enumerable.Empty<object>();
        }
        public object GetValue(object item) { return null; }
    }
}

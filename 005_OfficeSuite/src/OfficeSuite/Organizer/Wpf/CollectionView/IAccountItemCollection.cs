/*
 * Enumerable view models that can report a count and drop an item by account and message id.
 */
namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    using System.Collections.Generic;
    using OfficeSuite.Organizer.Common.Data;

    public interface IAccountItemCollection<TViewModel> : IEnumerable<TViewModel>
    {
        void Remove(Account account, int messageId);

        int Count { get; }
    }
}

namespace OfficeSuite.Calendar.Wpf.DataInterfaces
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// A list that always ends with its placeholder entry (the row in which an organizer adds an attendee): items
    /// added go in before it, and clearing the list keeps it.
    /// </summary>
    public class PlaceholderObservableCollection<T, TPlaceholder> : ObservableCollection<T>
        where TPlaceholder : T
    {
        private readonly TPlaceholder placeholder;

        public PlaceholderObservableCollection(TPlaceholder placeholder)
        {
            this.placeholder = placeholder;
            base.InsertItem(0, placeholder);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index < this.Count ? index : this.Count - 1, item);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            base.InsertItem(0, this.placeholder);
        }
    }
}

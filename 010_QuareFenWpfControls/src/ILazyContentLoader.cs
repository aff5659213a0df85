namespace QuareFen.Wpf.Controls
{
    /// <summary>
    /// Represents a lazy content loader in the tab control.
    /// Because the tab control does not realize tabs by default, tabs which are not visible never have their ItemContainer prepared.
    /// This means that if such tab has child controls which must be populated dynamically this will never happen.
    /// By specifying a ContentLoaderTemplate for such the tab you will provided the required lazy loading scenario.
    /// </summary>
    public interface ILazyContentLoader
    {
        /// <summary>
        /// Indicates if the content of the specified tab has been lazy loaded.
        /// </summary>
        bool IsPopulated { get; }

        /// <summary>
        /// Populates the specified the tab with its lazy loaded content.
        /// </summary>
        void Populate();

        /// <summary>
        /// Depopulates the specified the tab and deletes its lazy loaded content.
        /// </summary>
        void Depopulate();
    }
}

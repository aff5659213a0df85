/*
 * A ribbon drop-down button whose XAML content is stored as a DataTemplate in DeferredContent
 * instead of being built immediately. A lazy loader created for this button populates the content
 * when the drop-down opens.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Markup;

namespace QuareFen.Wpf.Controls.Ribbon
{
    [ContentProperty("DeferredContent")]
    public class MSDropDownButton : Fluent.DropDownButton, ILazyLoadableControl
    {
        private ILazyContentLoader lazyContentLoader;

        public MSDropDownButton()
        {
            lazyContentLoader = new LazyContentLoader<MSDropDownButton>(this);
        }

        #region Properties
        public DataTemplate DeferredContent { get; set; }
        #endregion Properties
        #region Override Method to Lazy Load controls
        /// <summary>
        /// Loads the content before the base open logic, so the drop-down shows the loaded items
        /// the first time it opens.
        /// </summary>
        protected override void OnDropDownOpened()
        {
            // Populate if necessary
            lazyContentLoader.Populate();
            // then do whatever
            base.OnDropDownOpened();
        }
        #endregion
    }
}

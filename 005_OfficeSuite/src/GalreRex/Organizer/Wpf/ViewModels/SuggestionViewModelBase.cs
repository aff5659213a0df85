using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.ViewModels
{
    /// <summary>
    /// Defines a suggestion that can be selected by user
    /// </summary>
    public abstract class SuggestionViewModelBase : BindableBase
    {
        /// <summary>
        /// Gets whether the user can choose this element or not
        /// </summary>
        public bool IsEnabled { get; set; }
    }
}

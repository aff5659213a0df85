namespace OfficeSuite.Organizer.Wpf.ViewModels
{
    /// <summary>
    /// Defines a separator of different types of suggestions
    /// </summary>
    public class SuggestionSeparatorViewModel : SuggestionViewModelBase
    {
    }
}

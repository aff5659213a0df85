using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using OfficeSuite.Organizer.Wpf.ViewModels;

namespace OfficeSuite.Organizer.Wpf.Controls;

/// <summary>
/// The search bar's box over its SearchBarViewModel (the DataContext): the typed text (Enter searches, Escape
/// clears), the search scope, and a popup with the advanced search, which shows the view model through the
/// DataTemplate that the search bar's view gives it. Opening the popup raises AdvancedSearchOpening first, so the
/// bar can fill the filters from the typed query; closing it raises AdvansedSearchPopupClosed. Under the text, while it
/// has the focus, a list shows the view model's SearchSuggestions (a separator as a line); a click on a suggestion
/// searches its FullText through PredefinedSearchCommand.
/// </summary>
public class SearchBox : UserControl
{
    private readonly TextBox textBox = new();
    private readonly Popup advancedSearchPopup = new() { StaysOpen = false };
    private readonly Popup suggestionsPopup = new() { Placement = PlacementMode.Bottom };
    private readonly ListBox suggestionsList = new();

    public event RoutedEventHandler AdvancedSearchOpening;

    public event EventHandler<EventArgs> AdvansedSearchPopupClosed;

    public SearchBox()
    {
        textBox.SetBinding(TextBox.TextProperty, new Binding("Text") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        textBox.InputBindings.Add(CreateKeyBinding(Key.Enter, "SearchCommand"));
        textBox.InputBindings.Add(CreateKeyBinding(Key.Escape, "ClearCommand"));

        var searchTypes = new ComboBox();
        searchTypes.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("SearchTypes"));
        searchTypes.SetBinding(Selector.SelectedItemProperty, new Binding("SearchType"));

        var advancedSearchButton = new ToggleButton { Content = "..." };
        advancedSearchButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(Popup.IsOpen)) { Source = advancedSearchPopup });
        advancedSearchButton.Checked += (sender, e) => AdvancedSearchOpening?.Invoke(this, new RoutedEventArgs());

        var advancedSearchContent = new ContentPresenter();
        advancedSearchContent.SetBinding(ContentPresenter.ContentProperty, new Binding());
        advancedSearchPopup.Child = new Border { Child = advancedSearchContent, Background = SystemColors.WindowBrush, BorderBrush = SystemColors.ActiveBorderBrush, BorderThickness = new Thickness(1) };
        advancedSearchPopup.PlacementTarget = this;
        advancedSearchPopup.Closed += (sender, e) => AdvansedSearchPopupClosed?.Invoke(this, EventArgs.Empty);

        var suggestionTemplate = new DataTemplate(typeof(SuggestionViewModel)) { VisualTree = new FrameworkElementFactory(typeof(TextBlock)) };
        suggestionTemplate.VisualTree.SetBinding(TextBlock.TextProperty, new Binding(nameof(SuggestionViewModel.FullText)));
        suggestionsList.Resources.Add(new DataTemplateKey(typeof(SuggestionViewModel)), suggestionTemplate);
        suggestionsList.Resources.Add(new DataTemplateKey(typeof(SuggestionSeparatorViewModel)), new DataTemplate(typeof(SuggestionSeparatorViewModel)) { VisualTree = new FrameworkElementFactory(typeof(Separator)) });
        suggestionsList.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(SearchBarViewModel.SearchSuggestions)));
        suggestionsList.SetBinding(MinWidthProperty, new Binding(nameof(ActualWidth)) { Source = textBox });
        // The press is kept from the list, so the focus stays in the text and the list open; the picked suggestion
        // searches when the button comes up.
        suggestionsList.PreviewMouseLeftButtonDown += (sender, e) => e.Handled = true;
        suggestionsList.PreviewMouseLeftButtonUp += SuggestionsList_PreviewMouseLeftButtonUp;
        ((INotifyCollectionChanged)suggestionsList.Items).CollectionChanged += (sender, e) => UpdateSuggestionsPopup();
        textBox.IsKeyboardFocusWithinChanged += (sender, e) => UpdateSuggestionsPopup();
        suggestionsPopup.Child = suggestionsList;
        suggestionsPopup.PlacementTarget = textBox;

        var panel = new DockPanel();
        DockPanel.SetDock(advancedSearchButton, Dock.Right);
        DockPanel.SetDock(searchTypes, Dock.Right);
        panel.Children.Add(advancedSearchButton);
        panel.Children.Add(searchTypes);
        panel.Children.Add(advancedSearchPopup);
        panel.Children.Add(suggestionsPopup);
        panel.Children.Add(textBox);
        Content = panel;

        // Focusing the box (the search shortcut) puts the caret in its text.
        Focusable = true;
        GotKeyboardFocus += (sender, e) =>
        {
            if (e.NewFocus == this)
            {
                textBox.Focus();
            }
        };
    }

    private void UpdateSuggestionsPopup()
    {
        suggestionsPopup.IsOpen = textBox.IsKeyboardFocusWithin && suggestionsList.Items.Count > 0;
    }

    private void SuggestionsList_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // A separator's row, or the list around the rows, searches nothing.
        if (ItemsControl.ContainerFromElement(suggestionsList, (DependencyObject)e.OriginalSource) is ListBoxItem { DataContext: SuggestionViewModel suggestion }
            && DataContext is SearchBarViewModel searchBar)
        {
            searchBar.PredefinedSearchCommand.Execute(suggestion.FullText);
        }
    }

    private static KeyBinding CreateKeyBinding(Key key, string commandPath)
    {
        var keyBinding = new KeyBinding { Key = key };
        BindingOperations.SetBinding(keyBinding, InputBinding.CommandProperty, new Binding(commandPath));
        return keyBinding;
    }
}

/*
 * Context menu for the browser editor that lists spelling suggestions as menu items, pooling those
 * items so they are reused each time the menu opens instead of being rebuilt. Show displays the
 * base menu, then compares the tagged suggestion items already present with the new suggestion
 * strings by header text. It returns stale items to the pool and fills in missing suggestions from
 * the pool, creating new items when the pool is empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using QuareFen.Wpf.Controls.MenuItems;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Cef.WinApi;
using Style = System.Windows.Style;

namespace OfficeSuite.Organizer.Wpf.Controls.Browser;

/// <summary>
/// Interaction logic for BrowserEditorContextMenu.xaml
/// </summary>
public partial class BrowserEditorContextMenu
{
    private const string SuggestionCacheItemTag = "DictionarySuggestionCachedItem";
    /// <summary>
    /// Holds detached suggestion items ready for reuse; it starts with ten and grows whenever stale
    /// items come back from the menu.
    /// </summary>
    private readonly List<MenuItem> dictionarySuggestionsCache;

    private readonly Style contextMenuItemStyle =
        (Style)Application.Current.Resources["DefaultMenuItemStyle"];

    public BrowserEditorContextMenu()
    {
        InitializeComponent();
        this.dictionarySuggestionsCache =
            Enumerable.Range(1, 10).Select(_ => CreateCachedItem()).ToList();
    }

    private MenuItem CreateCachedItem()
    {
        var menuItem = new MenuItem
        {
            Tag = SuggestionCacheItemTag,
            Style = this.contextMenuItemStyle,
        };
        // The binding names no source, so the command is looked up through the item's data
        // context.
        menuItem.SetBinding(MenuItem.CommandProperty, new Binding
        {
            Path = new PropertyPath("Context.ReplaceMisspellingCommand"),
        });

        return menuItem;
    }

    public override void Show(ContextMenuParams contextMenuParams)
    {
        base.Show(contextMenuParams);

        // Only items carrying the pool tag count as suggestions, so other menu entries are never
        // removed here.
        var contextMenuSuggestions = this.Items
            .OfType<MenuItem>()
            .Where(r => (r.Tag?.ToString() is string s
                ? SuggestionCacheItemTag == s
                : (bool?)null) == true)
            .ToList();

        var suggestions = contextMenuParams.DictionarySuggestions.ToList();
        // Matching goes by header text: with old {a,b} and new {b,c}, a is removed, c is added,
        // and b stays where it is.
        var suggestionsToRemove = contextMenuSuggestions
            .Where(cms => !suggestions
                .Any(s => cms.Header?.ToString() == s))
            .ToList();

        var suggestionsToAdd = suggestions
            .Where(s => !contextMenuSuggestions
                .Any(cms => cms.Header?.ToString() == s))
            .ToList();

        //remove and cache unused items
        foreach (var menuItem in suggestionsToRemove)
        {
            this.Items.Remove(menuItem);
            // These values are cleared before pooling so a reused item keeps no old suggestion or
            // owner.
            menuItem.Header = null;
            menuItem.CommandParameter = null;
            menuItem.CommandTarget = null;
            this.dictionarySuggestionsCache.Add(menuItem);
        }

        //add and reuse cached items
        foreach (var s in suggestionsToAdd)
        {
            MenuItem menuItem;
            if (this.dictionarySuggestionsCache.Any())
            {
                // Taking the last element keeps RemoveAt from shifting the rest of the list.
                menuItem = this.dictionarySuggestionsCache[^1];
                this.dictionarySuggestionsCache.RemoveAt(this.dictionarySuggestionsCache.Count - 1);
            }
            else
            {
                menuItem = CreateCachedItem();
            }

            menuItem.Header = s;
            menuItem.CommandParameter = s;
            menuItem.CommandTarget = this.Owner;
            // Each insert goes to index 0, so suggestions sit above the other entries, and added
            // ones appear in reverse order.
            this.Items.Insert(0, menuItem);
        } // reuse cached items or create

        this.DictionarySeparator.Visibility =
            suggestions.Any() ? Visibility.Visible : Visibility.Collapsed;
        Mouse.ShowCursor();
    }
}

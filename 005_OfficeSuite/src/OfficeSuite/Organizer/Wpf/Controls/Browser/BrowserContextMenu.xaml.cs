/*
 * Keeps the spelling suggestions at the top of a browser context menu in step with the suggestions
 * passed to each Show call, reusing menu items from a pool instead of building new ones each time.
 * The constructor fills the pool with ten items bound to the view model's
 * ReplaceMisspellingCommand. Show removes tagged items whose text is no longer suggested and
 * returns them to the pool. It then takes an item from the pool for each new suggestion, or
 * creates one when the pool is empty.
 */
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Cef.WinApi;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Controls.Browser
{
	public partial class BrowserContextMenu : BrowserContextMenuBase
	{
		/// <summary>
		/// Marks pooled suggestion items so that Show can tell them apart from the menu's fixed
		/// items.
		/// </summary>
		private const string SuggestionCacheItemTag = "DictionarySuggestionCachedItem";
		private readonly Style contextMenuItemStyle = (Style)Application.Current.Resources["OfficeMenuItemStyle"];
		private List<RadMenuItem> dictionarySuggestionsCache;

		public BrowserContextMenu()
		{
			InitializeComponent();

			// Ten items are created up front; the pool grows when more items are returned to it
			// than are taken from it.
			dictionarySuggestionsCache = Enumerable.Range(1, 10)
				.Select(_ => CreateCachedItem())
				.ToList();
		}

		private RadMenuItem CreateCachedItem()
		{
			var result = new RadMenuItem
			{
				Tag = SuggestionCacheItemTag,
				Style = contextMenuItemStyle
			};

			result.SetBinding(RadMenuItem.CommandProperty, new Binding
			{
				Path = new PropertyPath($"{nameof(BrowserContextMenuViewModel.Context)}.ReplaceMisspellingCommand")
			});

			return result;
		}

		public override void Show(ContextMenuParams contextMenuParams)
		{
			base.Show(contextMenuParams);
			var contextMenuSuggestions = this.Items.OfType<RadMenuItem>()
				.Where(r => r.Tag?.ToString() == SuggestionCacheItemTag)
				.ToList();

			var dictionarySuggestions = contextMenuParams.DictionarySuggestions.ToList();
			// Suggestion items are matched to suggestions by header text, so an item already
			// showing a word that is still suggested stays where it is.
			var unusedMenuItems = contextMenuSuggestions.Where(cms => !dictionarySuggestions.Any(s => cms.Header?.ToString() == s)).ToList();
			var additionalMenuItems = dictionarySuggestions.Where(s => !contextMenuSuggestions.Any(cms => cms.Header?.ToString() == s)).ToList();

			foreach (var unusedMenuItem in unusedMenuItems)
			{
				Items.Remove(unusedMenuItem);
				// Clearing the header, parameter and target means a pooled item keeps no stale
				// suggestion until it is reused.
				unusedMenuItem.Header = null;
				unusedMenuItem.CommandParameter = null;
				unusedMenuItem.CommandTarget = null;
				dictionarySuggestionsCache.Add(unusedMenuItem);
			}

			foreach (var suggestion in additionalMenuItems)
			{
				RadMenuItem newMenuItem;
				if (dictionarySuggestionsCache.Any())
				{
					// Taking items from the end of the list avoids shifting the other items on
					// removal.
					newMenuItem = dictionarySuggestionsCache[dictionarySuggestionsCache.Count - 1];
					dictionarySuggestionsCache.RemoveAt(dictionarySuggestionsCache.Count - 1);
				}
				else
				{
					newMenuItem = CreateCachedItem();
				}

				newMenuItem.Header = suggestion;
				newMenuItem.CommandParameter = suggestion;
				newMenuItem.CommandTarget = Owner;
				// Each new item goes in at index 0, so new suggestions end up in reverse order;
				// for new "a" then "b", the menu reads "b", "a".
				Items.Insert(0, newMenuItem);
			}

			// The separator shows only when at least one suggestion exists.
			DictionarySeparator.Visibility = dictionarySuggestions.Any() ? Visibility.Visible : Visibility.Collapsed;

			Mouse.ShowCursor();
		}
	}
}

/*
 * View model for editing a paragraph's tab stops. It reads tabs from an ITabsAccessor, keeps the
 * uncleared ones in a bindable list and sets the already cleared ones aside, and on apply writes
 * both groups back, sorted by twip position. Edits go through a selected tab stop: selecting one
 * copies its position, alignment and leader into the edit-box, Alignment and TabLeader properties,
 * and the Alignment and TabLeader setters write back onto the selection. Clearing only flags
 * items, which stay in the list until the next apply. The ruler methods for moving, adding and
 * removing tabs reuse the same selection and AddNewItem steps and can apply at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using static quarefen.MeasureTypes;

namespace OfficeSuite.Wpf.Controls.Rulers
{
    using Prism.Mvvm;

    // Note: tabs are "local" while modelade tabs are "base"
    public class TabStopsViewModel : MiraLor.ViewModelBase
    {
        private ITabsAccessor _tabsAccessor;
        private BindingList<TabStop> _tabElements;
        /// <summary>
        /// Base tabs that were already cleared when loaded. They are kept out of the editable list
        /// but still passed to SetTabs on apply, unless AddNewItem later replaces one at the same
        /// position.
        /// </summary>
        private List<TabStop> _clearedBaseTabElements = new List<TabStop>();

        private TabStop _selectedTabStop;

        private TabAlignment _alignment;
        private TabLeader _tabLeader = TabLeader.None;

        /// <summary>
        /// Edit-box position in twips, used while nothing is selected; it starts at 720 and is set
        /// to null when there is no tab to select.
        /// </summary>
        private int? _positionEditBox = 720;


        // in twips
        private ICommand _clearItemCommand;
        private ICommand _clearAllItemsCommand;
        private ICommand _setItemCommand; // ADD
        private ICommand _applyCommand;
        public bool? _dialogResult;
        public FlowDirection _flowDirection;

        public TabStopsViewModel(ITabsAccessor tabAccessor)
        {
            _tabsAccessor = tabAccessor;

            InitializeTabs();
        }

        public void InitializeTabs()
        {
            var baseTabStops = _tabsAccessor.GetTabs();

            var clearedBaseTabStops = baseTabStops.Where(tabStop => tabStop.Cleared);
            // Except keeps the remaining tabs in the order GetTabs returned them.
            var uncleardBaseTabStops = baseTabStops.Except(clearedBaseTabStops);

            TabElements = new BindingList<TabStop>(uncleardBaseTabStops.ToList());
            _clearedBaseTabElements = clearedBaseTabStops.ToList();

            // Selecting the first tab fills the edit fields from it; with no tabs the edit box is
            // emptied, so AddNewItem has no position until one is entered.
            if (TabElements.Count > 0)
                SelectedTabStop = TabElements[0];
            else
                PositionEditBox = null;
        }

        public void ApplyTabStops()
        {
            // Union merges the editable list, including items flagged Cleared there, with the
            // cleared base items set aside at load, and drops any item that appears in both.
            var tabs = _tabElements.Union(_clearedBaseTabElements).ToList();

            tabs.Sort((x, y) => x.PositionTw.CompareTo(y.PositionTw)); //Sort has to be ascending...
            _tabsAccessor.SetTabs(tabs);
        }

        public BindingList<TabStop> TabElements
        {
            get => _tabElements;
            set => SetProperty(ref _tabElements, value);
        }

        public TabStop SelectedTabStop
        {
            get => _selectedTabStop;
            set
            {
                // The fields are assigned directly rather than through the Alignment and TabLeader
                // setters, so loading a selection does not write its own values back into it. A
                // null selection leaves the previous field values in place.
                if (_selectedTabStop != value)
                {
                    _selectedTabStop = value;

                    if (_selectedTabStop != null)
                    {
                        _positionEditBox = _selectedTabStop.PositionTw;
                        _alignment = _selectedTabStop.Alignment;
                        _tabLeader = _selectedTabStop.TabLeader;
                    }

                    NotifyPropertyChanged("SelectedTabStop");
                    NotifyPropertyChanged("PositionEditBox");
                    NotifyPropertyChanged("Alignment");
                    NotifyPropertyChanged("TabLeader");

                }
            }
        }

        public TabAlignment Alignment
        {
            get => _alignment;
            // The callback given to SetProperty copies the new alignment onto the selected tab
            // stop, if there is one, so editing this property edits the selection directly.
            set => SetProperty(ref _alignment, value, () =>
            {
                if (_selectedTabStop != null) _selectedTabStop.Alignment = value;
            });
        }

        public TabLeader TabLeader
        {
            get => _tabLeader;
            set => SetProperty(ref _tabLeader, value, () =>
            {
                if (_selectedTabStop != null) _selectedTabStop.TabLeader = value;
            });
        }

        public ICommand ClearItemCommand
        {
            get => _clearItemCommand ??= new MiraLor.DelegateCommand(arg =>
            {
                if (SelectedTabStop != null)
                {
                    // Toggles the flag rather than setting it, so running the command twice
                    // restores the tab. The item stays in TabElements and reaches SetTabs with the
                    // flag on the next apply.
                    SelectedTabStop.Cleared = !SelectedTabStop.Cleared;
                }
            });
        }


        public ICommand ClearAllItemsCommand
        {
            get => _clearAllItemsCommand ??= new MiraLor.DelegateCommand(arg =>
            {
                // Flags every editable tab without removing any; the accessor is not called until
                // ApplyTabStops runs.
                foreach (var tab in TabElements)
                {
                    tab.Cleared = true;
                }
            });
        }

        public ICommand SetItemCommand
        {
            get => _setItemCommand ??= new MiraLor.DelegateCommand(arg => AddNewItem());
        }

        public ICommand ApplyCommand
        {
            get => _applyCommand ??= new MiraLor.DelegateCommand(arg =>
            {
                ApplyTabStops();
                // DialogResult is set only after the tabs have been written back.
                DialogResult = true;
            });
        }

        public bool? DialogResult
        {
            get => _dialogResult;
            set => SetProperty(ref _dialogResult, value);
        }

        public int? PositionEditBox
        {
            // If nothing is selected, but _positionEditBox is set (e.g. from a ruler drag),
            // return _positionEditBox; otherwise, return the selected item's position.
            get => SelectedTabStop == null ? _positionEditBox : SelectedTabStop.PositionTw;

            // Stores the typed value first, then selects the first tab whose position converts to
            // the same value in the user's unit, or clears the selection. A match overwrites the
            // stored value with its own PositionTw: if 725 and a tab at 720 convert to the same
            // user-unit value, that tab is selected and the getter returns 720.
            set
            {
                _positionEditBox = value;

                SelectedTabStop = TabElements.FirstOrDefault(x => IsRoundedToSameValue(x.PositionTw, value));

                NotifyPropertyChanged("PositionEditBox");
            }
        }

        public FlowDirection FlowDirection
        {
            get => _flowDirection;
            set => SetProperty(ref _flowDirection, value);
        }

        /// <summary>
        /// Both positions are converted from twips to the user's current unit and compared as
        /// floats; a null on either side never matches.
        /// </summary>
        private bool IsRoundedToSameValue(int? x, int? y)
        {
            if (x == null || y == null)
                return false;

            float xrounded = MiraLor.MeasureUnitsManager.Convert(
                MiraLor.UnitType.Twips,
                MiraLor.MeasureUnitsManager.CurrentUserMeasureUnit,
                x.Value);

            float yrounded = MiraLor.MeasureUnitsManager.Convert(
                MiraLor.UnitType.Twips,
                MiraLor.MeasureUnitsManager.CurrentUserMeasureUnit,
                y.Value);

            return xrounded == yrounded;
        }

        /// <summary>
        /// Adds or updates a tab from PositionEditBox, Alignment and TabLeader, and does nothing
        /// when the edit box is empty. A cleared base tab at exactly this position is discarded
        /// first, so apply does not send both it and the new tab. The loop updates and un-clears an
        /// exact match; otherwise it stops at the first larger position, which becomes the insert
        /// index. This keeps the list ascending provided it already was. Example: positions 360 and
        /// 1440 with a new tab at 720 give i = 1, between them.
        /// </summary>
        private void AddNewItem()
        {
            if (PositionEditBox == null)
            {
                return;
            }

            int position = PositionEditBox.Value;

            // Check doubled "cleared" base elements and remove it from the list
            var clearedBaseItem = _clearedBaseTabElements.FirstOrDefault(x => x.PositionTw == position);
            if (clearedBaseItem != null)
                _clearedBaseTabElements.Remove(clearedBaseItem);

            // Check if item exists - if so, update rather than adding
            int i = 0;
            for (; i < TabElements.Count; i++)
            {
                if (TabElements[i].PositionTw == position)
                {
                    TabElements[i].Alignment = Alignment;
                    TabElements[i].TabLeader = TabLeader;
                    TabElements[i].Cleared = false; // This item is no longer considered "cleared"
                    return;
                }

                if (TabElements[i].PositionTw > position)
                    break;
            }

            // A new item needs to be inserted at the right place...
            var tabStop = new TabStop
            {
                PositionTw = position,
                Alignment = Alignment,
                TabLeader = TabLeader
            };

            // Insert item into correct position in the list
            TabElements.Insert(i, tabStop);
            SelectedTabStop = tabStop;
        }

        /// <summary>
        /// Moves a tab by flagging the original as cleared and adding or updating a tab at the
        /// shifted position with the same alignment and leader; an out-of-range index does nothing.
        /// Resetting the selection first lets PositionEditBox select whichever tab, if any, matches
        /// the target, and the Alignment and TabLeader setters then copy the source values onto
        /// that tab. Example: a tab at 720 with deltapos 360 yields a tab at 1080. With deltapos 0,
        /// AddNewItem finds the same tab and un-clears it.
        /// </summary>
        public void MoveTab(int index, int deltapos, bool applyToParagraph)
        {
            if (index < 0 || index >= TabElements.Count)
                return;

            SelectedTabStop = null;

            PositionEditBox = TabElements[index].PositionTw + deltapos;
            Alignment = TabElements[index].Alignment;
            TabLeader = TabElements[index].TabLeader;

            TabElements[index].Cleared = true;

            AddNewItem();

            if (applyToParagraph)
                ApplyTabStops();
        }

        /// <summary>
        /// Same steps as MoveTab, using a given position and alignment and no leader; an existing
        /// tab at exactly pos is updated instead of being duplicated.
        /// </summary>
        public void AddNewTab(int pos, TabAlignment align, bool applyToParagraph)
        {
            SelectedTabStop = null;
            PositionEditBox = pos;
            Alignment = align;
            TabLeader = TabLeader.None;

            AddNewItem();

            if (applyToParagraph)
                ApplyTabStops();
        }

        /// <summary>
        /// Flags only the first tab at exactly pos and applies at once; when nothing matches, the
        /// accessor is not called.
        /// </summary>
        public void RemoveTab(int pos)
        {
            bool changed = false;

            for (int i = 0; i < TabElements.Count; i++)
            {
                if (TabElements[i].PositionTw == pos)
                {
                    TabElements[i].Cleared = true;
                    changed = true;
                    break;
                }
            }

            if (changed)
                ApplyTabStops();
        }
    }
}

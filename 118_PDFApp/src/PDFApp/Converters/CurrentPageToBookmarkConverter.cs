/*
 * Decides whether a bookmark row in a RadTreeView should show its current-page marker, so that at
 * most one bookmark per pass gets marked for the current page. A pass starts when the tree's first
 * root item is converted and ends at the first bookmark that gets marked. That pass is tracked
 * across Convert calls in an instance field. ShouldBeMarked compares the current page with the
 * target of a bookmark's last go-to action. The user's selected bookmark wins when it already
 * points at the current page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PDF;
using PDF.Outline;
using System.Windows;
using System.Windows.Data;
using MiraLor.Utils.ValueConverters;
using System.Reflection.Emit;
using Telerik.Windows.Controls;

namespace PDFApp.Converters
{
    public class CurrentPageToBookmarkConverter : BaseMultiValueConverter
    {
        /// <summary>
        /// Shared by every Convert call on this instance. It is true while a pass is looking for
        /// the bookmark to mark.
        /// </summary>
        private bool _shouldContinue = false;

        //the multi value converter:
        //	0 : CurrentPage
        //	1 : Bookmark
        //	2 : Document
        //	3 : RadTreeView
        public override object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any unset input makes the call return Binding.DoNothing, which leaves the target's
            // current value unchanged.
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue || values[2] == DependencyProperty.UnsetValue || values[3] == DependencyProperty.UnsetValue)
                return Binding.DoNothing;

            var bookmark = values[1] as Item;
            if (bookmark == null)
                return Binding.DoNothing;

            int pageIndex = (int)values[0];
            PDF.Document doc = (PDF.Document)values[2];
            RadTreeView treeView = (RadTreeView)values[3];

            // Switches the pass on when this bookmark is the tree's first root item (reference
            // comparison). Once on, it stays on until a bookmark is marked.
            _shouldContinue = _shouldContinue == false ?
                                    treeView.Items[0] == bookmark :
                                    _shouldContinue;

            bool should = false;
            if (_shouldContinue == true)
            {
                if (bookmark.Action != null)
                {
                    var selectedItem = treeView.SelectedItem as Item;
                    bool isSelectedShould = ShouldBeMarked(selectedItem, doc, pageIndex);
                    // Reference equality: true only when this very item is the tree's selection.
                    bool sameAsCurrent = selectedItem == bookmark;

                    //in the case when they could put the same page as destination 
                    //for different bookmarks. This way we return just the current
                    //bookmark.
                    if (isSelectedShould && sameAsCurrent)
                        should = true;
                    else if (isSelectedShould && !sameAsCurrent)
                        should = false;
                    else
                        should = ShouldBeMarked(bookmark, doc, pageIndex);

                    // Marking turns the pass off, so later bookmarks stay Collapsed until the
                    // first root item is converted again. A bookmark that is not marked keeps the
                    // pass running.
                    _shouldContinue = !should;
                }
            }

            return should == true ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Returns true only when the last go-to action in the bookmark's action sequence points at
        /// currentPageIndex. Go-to targets 3 then 7 give [3, 7], so page 7 is marked and page 3 is
        /// not.
        /// </summary>
        private bool ShouldBeMarked(Item bookmark, PDF.Document document, int currentPageIndex)
        {
            if (bookmark != null && bookmark.Action != null)
            {
                // Other action types in the sequence are skipped. Only ActionGoTo entries add a
                // page to the list.
                PDF.ActionSequence actionSequnce = new PDF.ActionSequence(bookmark.Action);                
                List<int> gotoPagesIndexes = new List<int>();
                //get all included actions
                for (int i = 0; i < actionSequnce.Count(); i++)
                {
                    PDF.ActionGoTo goToAction = actionSequnce.GetAction(i) as PDF.ActionGoTo;
                    if (goToAction != null)
                    {
                        try
                        {//see to which pages are they pointing. 
                            // A destination whose page cannot be resolved is left out of the list
                            // instead of failing the conversion.
                            gotoPagesIndexes.Add(goToAction.Destination.GetPage(document));
                        }
                        catch(Exception){}
                    }                        
                }
                //return true if the current page is the destination
                //of the last go-to action
                int count = gotoPagesIndexes.Count;
                if (count > 0 && gotoPagesIndexes[count - 1] == currentPageIndex)
                    return true;
            }

            return false;
        }
    }
}

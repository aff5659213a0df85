/*
 * Wraps defined-name data in items tagged as table names or other names, and exposes a default
 * ListCollectionView over them. The view groups by category only when both kinds are present.
 */
using ExcelLibInterop;
using OfficeSuite.Localization.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

namespace Spreadsheet.ViewModels
{
    public class DefinedNamesWithCategoryViewModel
    {
        private string categoryTable = OfficeStrings.DropDownSectionTableDefinedNames;
        private string categoryNotTable = OfficeStrings.DropDownSectionDefinedNames;

        public DefinedNamesWithCategoryViewModel()
        {
        }
        
        /// <summary>
        /// With null data, Items and View stay null.
        /// </summary>
        public DefinedNamesWithCategoryViewModel(List<NameData> data)
        {
            // Used as bit flags: 1 marks a table name and 2 marks another name. The value 3 means
            // both kinds occur, for example a table plus a named range, and only then is the view
            // grouped.
            int count = 0;
            if (data == null)
                return;
            
            Items = new ObservableCollection<DefinedNameItem>();
            string category = String.Empty;
            foreach (var item in data)
            {
                if (item.IsTableName)
                {
                    count |= 1;
                    category = categoryTable;
                }
                else
                {
                    count |= 2;
                    category = categoryNotTable;
                }
                
                Items.Add(new DefinedNameItem { Name = item.Name, Category = category });
            }

            // The default view is shared with any other binding to the same Items collection.
            View = System.Windows.Data.CollectionViewSource.GetDefaultView(Items) as ListCollectionView;

            if (count == 3)
                View.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
        }

        public ObservableCollection<DefinedNameItem> Items { get; }
        public ListCollectionView View { get; set; }
    }
}

using System.Collections.Generic;
using System.ComponentModel;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// The hyperlink dialog's model: the text the active cell shows for its link and where the link goes, a web or file
    /// address, a cell of a sheet (the reference tab) or a defined name (the name tab); read from the active cell's
    /// hyperlink when it has one, and set on it by Apply.
    /// </summary>
    public class InsertHyperlinkViewModel : INotifyPropertyChanged
    {
        public InsertHyperlinkViewModel()
        {
            if (ExcelLib.GetHyperlink(out HyperlinkProperties link) && link != null)
            {
                TextToDisplay = link.DisplayString;
                Address = link.RelTarget;
                CellReference = link.Location;
            }
            SheetName = ViewModelsFactory.SheetsViewModel.SelectedSheetItem?.Name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string TextToDisplay { get; set; }

        /// <summary>A web or file address; empty for a link into the workbook.</summary>
        public string Address { get; set; }

        public List<string> Sheets => ViewModelsFactory.SheetsViewModel.AllSheetNames;

        public string SheetName { get; set; }

        public string CellReference { get; set; }

        /// <summary>The workbook's defined names, which the name tab links to.</summary>
        public List<string> Names
        {
            get
            {
                var names = new List<string>();
                for (int i = 0, count = ExcelLib.GetDefinedNameCount(); i < count; i++)
                {
                    var data = new NameData();
                    if (ExcelLib.GetDefinedName(i, data))
                        names.Add(data.Name);
                }
                return names;
            }
        }

        public string DefinedName { get; set; }

        /// <summary>The dialog's tab: 0 links to an address or a cell, 1 to a defined name.</summary>
        public int LinkKind { get; set; }

        /// <summary>The link goes on the active cell.</summary>
        internal void Apply()
        {
            var link = new HyperlinkProperties
            {
                DisplayString = TextToDisplay ?? string.Empty,
                RelTarget = LinkKind == 0 ? Address ?? string.Empty : string.Empty,
                Location = LinkKind == 1 ? DefinedName ?? string.Empty
                    : string.IsNullOrEmpty(CellReference) ? string.Empty
                    : string.IsNullOrEmpty(SheetName) || CellReference.Contains("!") ? CellReference : "'" + SheetName + "'!" + CellReference
            };
            ExcelLib.SetHyperlink(link);
        }
    }
}

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using ExcelLibInterop;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The cell references that an edited formula or a sidebar's range box points at, highlighted on the grid;
    /// ViewModelsFactory hands out the one instance. UpdateReferneces reads them again from the engine's select-reference
    /// mode (each reference's place in the text, its colour, and whether it is the one being picked).
    /// </summary>
    public class RefSelectionViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<ReferenceProperties> References { get; private set; } = new ObservableCollection<ReferenceProperties>();

        public void UpdateReferneces()
        {
            var references = new ObservableCollection<ReferenceProperties>();
            for (int i = 0, count = ExcelLib.GetSelectRefReferenceCount(); i < count; i++)
            {
                if (ExcelLib.GetSelectRefReference(i, out int textPosition, out int textLength, out uint color, out bool isEdited))
                {
                    using var range = new ExcelRange(ExcelLib.GetSelectRefReferenceRange(i));
                    var rgb = Color.FromRgb((byte)(color >> 16), (byte)(color >> 8), (byte)color);
                    references.Add(new ReferenceProperties(i, rgb, ExcelLibInterface.GetRangeCooridantes(range), textPosition, textLength, isEdited));
                }
            }
            References = references;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(References)));
        }

        /// <summary>The formula box's references, in the order of its text.</summary>
        public List<ReferenceProperties> AllReferences => References.ToList();

        /// <summary>A reference of the formula is being picked on the grid, so arrows move it rather than leave the cell.</summary>
        public bool HasActiveRef => References.Any(reference => reference.IsEdited);
    }
}

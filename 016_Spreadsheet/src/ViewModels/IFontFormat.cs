using System.ComponentModel;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The font of the selection as the ribbon and the format dialogs bind it.
    /// </summary>
    public interface IFontFormat : INotifyPropertyChanged
    {
        string FontName { get; set; }
        string FontSize { get; set; }
        bool Bold { get; set; }
        bool Italic { get; set; }
        bool Underline { get; set; }
        bool StrikeThrough { get; set; }
    }
}

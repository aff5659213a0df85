/*
 * A button click copies every item of the list box lb to the clipboard, each followed by a
 * newline; items that are not strings add only the newline.
 */
using QuareFen.Wpf.Utils;
using PDF.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.SideBars;

public partial class UndoDump : UserControl
{
    public UndoDump()
    {
        InitializeComponent();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        string text = string.Empty;
        foreach (var item in lb.Items)
        {
            text += item as string;
            text += "\n";
        }
        ClipboardSafe.SetText(text);
    }
}

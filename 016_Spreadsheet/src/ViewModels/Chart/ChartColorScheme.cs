/*
 * Carries an identifier and six accent colors as plain settable data, with no behaviour of its
 * own.
 */
using System.Windows;
using System.Windows.Media;
using MiraLor;

namespace Spreadsheet.ViewModels.Chart;

public class ChartColorScheme
{
    public uint Id;
    public Color Accent1 { get; set; }
    public Color Accent2 { get; set; }
    public Color Accent3 { get; set; }
    public Color Accent4 { get; set; }
    public Color Accent5 { get; set; }
    public Color Accent6 { get; set; }
}

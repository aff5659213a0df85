/*
 * Adds nothing to MenuItem; only its distinct type sets it apart.
 */
using System.Windows.Controls;

namespace QuareFen.Wpf.Controls.MenuItems
{
    public class SeparatorMenuItem : MenuItem
    {
    }
}

/*
 * Two print modes, Microsoft and QuareFen; Microsoft is the default zero value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace MiraLor.TagManager.Providers.Printing
{
    public enum PrintMode
    {
        Microsoft,
        QuareFen
    }
}

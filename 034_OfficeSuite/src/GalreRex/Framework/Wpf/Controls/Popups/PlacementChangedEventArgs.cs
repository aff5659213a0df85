/*
 * Event data for a placement change. It records the placement that was requested and the placement
 * in use, and hands the nudged translation to the base class.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;

namespace GalreRex.Framework.Wpf.Controls.Popups
{
    public class PlacementChangedEventArgs : NudgedTranslationChangedEventArgs
    {
        /// <summary>
        /// Both placements are stored as given and are read-only afterwards. Nothing checks whether
        /// they differ.
        /// </summary>
        public PlacementChangedEventArgs(PlacementMode desiredPlacement, PlacementMode currentPlacement, Vector nudgedTranslation) : base(nudgedTranslation)
        {
            this.DesiredPlacement = desiredPlacement;
            this.CurrentPlacement = currentPlacement;
        }
        public PlacementMode DesiredPlacement { get; }
        public PlacementMode CurrentPlacement { get; }
    }
}

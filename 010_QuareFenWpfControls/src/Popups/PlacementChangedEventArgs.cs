/*
 * Event data for popup repositioning. The base class carries only the nudge vector. The derived
 * class adds the placement that was asked for and the placement actually used, so handlers can
 * tell when the popup was flipped or moved.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace QuareFen.Wpf.Controls.Popups
{
    /// <summary>
    /// The vector is fixed at construction and read-only afterwards.
    /// </summary>
    public class NudgedTranslationChangedEventArgs : System.EventArgs
    {
        #region Constructor
        public NudgedTranslationChangedEventArgs(Vector nudgedTranslation)
        {
            NudgedTranslation = nudgedTranslation;
        }

        #endregion Constructor
        #region Properties
        public Vector NudgedTranslation { get; }

        #endregion Properties
    }

    /// <summary>
    /// Derives from the nudge args, so one handler type can read the nudge vector from either
    /// event.
    /// </summary>
    public class PlacementChangedEventArgs : NudgedTranslationChangedEventArgs
    {
        #region Constructor

        /// <summary>
        /// DesiredPlacement and CurrentPlacement differ when the popup ended up somewhere other
        /// than requested.
        /// </summary>
        public PlacementChangedEventArgs(PlacementMode desiredPlacement, PlacementMode currentPlacement, Vector nudgedTranslation)
            : base(nudgedTranslation)
        {
            DesiredPlacement = desiredPlacement;
            CurrentPlacement = currentPlacement;
        }

        #endregion Constructor
        #region Properties
        public PlacementMode DesiredPlacement { get; }

        public PlacementMode CurrentPlacement { get; }


        #endregion Properties
    }
}

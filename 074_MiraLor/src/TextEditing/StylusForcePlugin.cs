/*
 * Tracks the current stylus pressure while the pen touches the surface. Down and move events store
 * the pressure of the newest point, and the up event clears it.
 */
using System.Linq;
using System.Windows.Input.StylusPlugIns;

namespace TextEditing
{
    public class StylusForcePlugin : StylusPlugIn
    {
        /// <summary>
        /// Null while no stylus is in contact. Otherwise it holds PressureFactor, which WPF reports
        /// as a value from 0 to 1. It is written from the stylus input thread, not the UI thread.
        /// </summary>
        public float? StylusForce;

        protected override void OnStylusDown(RawStylusInput rawStylusInput)
        {
            base.OnStylusDown(rawStylusInput);
            UpdateStylusForce(rawStylusInput);
        }

        protected override void OnStylusMove(RawStylusInput rawStylusInput)
        {
            base.OnStylusMove(rawStylusInput);
            UpdateStylusForce(rawStylusInput);
        }

        protected override void OnStylusUp(RawStylusInput rawStylusInput)
        {
            base.OnStylusUp(rawStylusInput);
            // Clearing to null keeps a reader from seeing the last pressure after the pen has
            // lifted.
            ResetStylusForce();
        }

        private void UpdateStylusForce(RawStylusInput rawStylusInput)
        {
            // Only the last point of each input batch is read; the other points in that batch are
            // ignored.
            var stylusPoint = rawStylusInput.GetStylusPoints().Last();
            StylusForce = stylusPoint.PressureFactor;
        }

        private void ResetStylusForce()
        {
            StylusForce = null;
        }
    }
}

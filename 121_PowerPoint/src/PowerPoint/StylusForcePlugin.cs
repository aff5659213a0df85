using System.Linq;
using System.Windows.Input.StylusPlugIns;

namespace PowerPoint
{
    /// <summary>
    /// Pressure is a value between 0 and 1, where 0.5 is the default.
    /// When there is no stylus data, StylusForce = null.
    /// </summary>
    class StylusForcePlugin : StylusPlugIn
    {
        /// <summary>
        /// Written on the stylus thread during down and move and cleared on up, so readers on the
        /// UI thread see the latest sample or null between strokes.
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
            // Clearing on up keeps a finished stroke's pressure from leaking into mouse or touch
            // input that has no stylus data.
            ResetStylusForce();
        }

        private void UpdateStylusForce(RawStylusInput rawStylusInput)
        {
            // Only the last point of each packet is read; other points in the same packet do not
            // change the force.
            StylusForce = rawStylusInput.GetStylusPoints().Last().PressureFactor;
        }

        private void ResetStylusForce() {
            StylusForce = null;
        }
    }
}

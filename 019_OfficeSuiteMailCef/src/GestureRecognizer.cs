/*
 * Turns two-finger touch movement on a CefWebBrowser into coarse ManipulationDelta events for
 * pinch zoom. The constructor subscribes to the browser's touch down, up and move events. A touch
 * down with more than one point starts multi-touch and records the distance between the first two
 * points. A touch up ends multi-touch. Each move while multi-touch compares the new distance with
 * the last checkpoint, and a change larger than 2000 moves the checkpoint and raises one event.
 */
using QuareFen;
using OfficeSuite.Cef;

using System;
using System.Windows;
using System.Windows.Input;

using TouchEventArgs = OfficeSuite.Cef.TouchEventArgs;

namespace OfficeSuite.Mail.Cef
{
    /// <summary>
    /// A rudimentary and 1 step back in usability gesture recognizer used mainly for pinch to zoom
    /// </summary>
    internal class GestureRecognizer
    {
        private readonly CefWebBrowser browser;

        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;

        /// <summary>
        /// True between a multi-point touch down and the next touch up; move events are ignored
        /// otherwise.
        /// </summary>
        private bool inMultiTouch;
        private double startingDistance;
        /// <summary>
        /// Distance at which the last event was raised, or at which the multi-touch began.
        /// </summary>
        private double scaleCheckpoint;

        public GestureRecognizer(CefWebBrowser browser)
        {
            this.browser = browser;

            this.browser.TouchDownInterop += Browser_TouchDownInterop;
            this.browser.TouchUpInterop += Browser_TouchUpInterop;
            this.browser.TouchMoveInterop += Browser_TouchMoveInterop;
        }

        private void Browser_TouchMoveInterop(object sender, TouchEventArgs e)
        {
            if (this.inMultiTouch)
            {
                if (ManipulationDelta != null)
                {
                    var distance = CalculateDistance(e.TouchPoints[0], e.TouchPoints[1]);

                    // Negative when the fingers spread apart, positive when they close. Example:
                    // checkpoint 1000 and new distance 3500 give -2500, which passes the 2000
                    // threshold.
                    var scale = (this.scaleCheckpoint - distance);

                    if (DoubleUtil.GreaterThan(Math.Abs(scale), 2000))
                    {
                        // Resetting the checkpoint means a further 2000 of movement is needed
                        // before the next event.
                        this.scaleCheckpoint = distance;

                        // e.DistanceDelta doesn't seem to be used by the gesture listener, so we're going to pass our own values, just the sign is important
                        var scaleValue = 6 * ((scale < 0) ? 1 : -1);

                        // The scale vector carries the same value on both axes, with zero
                        // translation, rotation and expansion.
                        ManipulationDeltaEventArgs args = new ManipulationDeltaEventArgs()
                        {
                            ManipulationDelta = new System.Windows.Input.ManipulationDelta(new Vector(), 0, new Vector(scaleValue, scaleValue), new Vector())
                        };

                        this.ManipulationDelta.Invoke(this, args);
                    }
                }
            }
        }

        private void Browser_TouchUpInterop(object sender, TouchEventArgs e)
        {
            // Any touch up ends multi-touch, even if other fingers are still down.
            this.inMultiTouch = false;
        }

        private void Browser_TouchDownInterop(object sender, TouchEventArgs e)
        {
            if (e.TouchPoints.Length > 1)
            {
                this.inMultiTouch = true;
                this.startingDistance = this.scaleCheckpoint = CalculateDistance(e.TouchPoints[0], e.TouchPoints[1]);
            }
        }

        /// <summary>
        /// Straight-line (Euclidean) distance between the two points.
        /// </summary>
        private double CalculateDistance(Point a, Point b)
        {
            var p = Math.Sqrt(Math.Pow((a.X - b.X), 2) + Math.Pow((a.Y - b.Y), 2));

            return p;
        }
    }
}

/*
 * Carries the four cart-opening values as strings that are fixed at construction and exposed
 * read-only.
 */
using System;

namespace MiraLor.Controls.WebContentControls
{
    public class OpenCartEventArgs : EventArgs
    {
        public OpenCartEventArgs(string discountCode, string source, string hasTrial, string inAppId)
        {
            DiscountCode = discountCode;
            Source = source;
            HasTrial = hasTrial;
            InAppId = inAppId;
        }

        public string DiscountCode { get; }

        public string Source { get; }

        /// <summary>
        /// Kept as text rather than a bool, so callers must parse it themselves.
        /// </summary>
        public string HasTrial { get; }

        public string InAppId { get; }
    }
}

/*
 * Starts monitoring from a startup date, stops it, and raises an event when promo availability
 * changes.
 */
#nullable enable

using System;

namespace MiraLor.Controls.Dialogs.PersonalPromo
{
    public interface IPersonalPromoMonitoring
    {
        event EventHandler? PromoAvailabilityChanged;

        void Start(DateTime startupDate);

        void Stop();
    }
}

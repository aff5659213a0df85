/*
 * Cross-promo state: whether it was dismissed and when it was last shown automatically.
 */
using System;

namespace MiraLor.Settings
{
    public interface IOldCrossPromoSettings
    {
        bool GotItClicked { get; set; }
        DateTime LastTimeAutoDisplayed { get; set; }
    }
}

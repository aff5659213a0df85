/*
 * Promotions admission subclass that only supplies an auto-property for AllowForVersion.
 */
using MiraLor.Promotions;
using System;

namespace OfficeSuite.Organizer.App.Core
{
    public class NullPromotionsAdmission : PromotionsAdmission
    {
        protected override Version AllowForVersion { get; set; }
    }
}

/*
 * Immutable bundle of an InApp string, a Plan and a trial flag, all set in the constructor.
 */
using MiraLor.WebServices;

namespace MiraLor.Controls.Dialogs.OneStep.Upsell
{
    public class PlanData
    {
        public PlanData(string inApp, Plan plan, bool hasTrial)
        {
            InApp = inApp;
            Plan = plan;
            HasTrial = hasTrial;
        }

        public string InApp { get; }

        public Plan Plan { get; }

        public bool HasTrial { get; }
    }
}

/*
 * String ids for the steps of the multiple-plans wizard; the dialog view model switches on these
 * constants to build each step.
 */
namespace PDFEditorApp.Dialogs.MultiplePlans
{
    public class MultiplePlansSteps
    {
        public const string Features = "Features";
        public const string OneOffPlan = "OneOffPlan";
        public const string PremiumMultiYearPlans = "PremiumMultiYearPlans";
    }
}

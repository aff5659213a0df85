namespace OfficeSuite.Framework.Wpf.Validation
{
    /// <summary>
    /// A stub validator implementing all validator contracts.
    /// </summary>
    public class EmptyValidator : BaseValidator, IEmptyValidator
    {
        /// <summary>
        /// Defines no rules, so validation always passes.
        /// </summary>
        public override void InitializeRules()
        {
        }
    }
}

namespace OfficeSuite.Framework.Wpf.Validation
{
    /// <summary>
    /// The base validator implementation.
    /// </summary>
    public abstract class BaseValidator : IValidator
    {
        /// <summary>
        /// Rules are kept in insertion order, which is also the order of reported errors.
        /// </summary>
        private readonly RuleCollection rules;

        /// <summary>
        /// Initializes a new instance of the BaseValidator class.
        /// </summary>
        protected BaseValidator()
        {
            this.rules = new RuleCollection();
        }

        /// <summary>
        /// Gets the currently defined rules. Rules can also be specified in the InitializeRules method, which is the preferred place to specify rules.
        /// </summary>
        public RuleCollection Rules => this.rules;

        /// <summary>
        /// To be implemented by derrived types for specifying rules.
        /// </summary>
        public abstract void InitializeRules();

        /// <summary>
        /// Adds a new rule that indicates that the specified property should not be empty.
        /// </summary>
        /// <param name="propertyName">The property name for which to add the rule.</param>
        /// <param name="error">The error to be applied if the rule validation fails.</param>
        protected void AddNonEmptyRule(string propertyName, string error)
        {
            // Adds a rule that fails when the property is null, missing or an empty string.
            this.Rules.Add(new NotEmptyRule(propertyName, error));
        }
    }
}

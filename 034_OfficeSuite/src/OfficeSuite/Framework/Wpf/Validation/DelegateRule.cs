using System;

namespace OfficeSuite.Framework.Wpf.Validation
{
    /// <summary>
    /// Represents a custom delegate rule that applies the specified anonymous method.
    /// </summary>
    /// <typeparam name="T">The object type on which to apply the rule.</typeparam>
    public sealed class DelegateRule<T> : Rule
    {
        /// <summary>
        /// Delegate that returns true when the object satisfies the rule.
        /// </summary>
        private Func<T, bool> rule;

        /// <summary>
        /// Initializes a new instance of the DelegateRule class.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="error">The error to be applied if the validation fails.</param>
        /// <param name="rule">The rule delegate to apply.</param>
        public DelegateRule(string propertyName, object error, Func<T, bool> rule)
            : base(propertyName, error)
        {
            if (rule is null)
            {
                throw new ArgumentNullException(nameof(rule));
            }

            this.rule = rule;
        }

        public override bool Apply(object obj)
        {
            // Throws InvalidCastException when the object is not a T.
            return this.rule((T)obj);
        }
    }
}

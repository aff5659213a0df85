using System;

namespace OfficeSuite.Framework.Wpf.Validation
{
    /// <summary>
    /// Represents a vakidation rule.
    /// </summary>
    public abstract class Rule
    {
        private string propertyName;
        private object error;

        /// <summary>
        /// Initializes a new instance of the Rule class.
        /// </summary>
        /// <param name="propertyName">The property name for which to apply the rule.</param>
        /// <param name="error">The error object to be applied if the validation rule fails.</param>
        protected Rule(string propertyName, object error)
        {
            // Both arguments are required. An empty property name is still accepted.
            if (propertyName == null)
            {
                throw new ArgumentNullException(nameof(propertyName));
            }

            if (error == null)
            {
                throw new ArgumentNullException(nameof(error));
            }

            this.propertyName = propertyName;
            this.error = error;
        }

        /// <summary>
        /// Gets the PropertyName to which the rule will be appied.
        /// </summary>
        public string PropertyName => this.propertyName;

        /// <summary>
        /// Gets the error to be thrown if the rule failes.
        /// </summary>
        public object Error => this.error;

        /// <summary>
        /// Applies the rule on the specified object.
        /// </summary>
        /// <param name="obj">The object on which to apply the rule.</param>
        /// <returns>Whether the rule was satisfied.</returns>
        public abstract bool Apply(object obj);
    }
}

using System;
using System.Collections.Generic;

namespace OfficeSuite.Framework.Wpf.Validation
{
    /// <summary>
    /// Represents a collection of validation rules.
    /// </summary>
    public sealed class RuleCollection : System.Collections.ObjectModel.Collection<Rule>
    {
        /// <summary>
        /// Adds a new DelegateRule to the collection.
        /// </summary>
        /// <typeparam name="T">The type of the object type to which the rule is to be applied.</typeparam>
        /// <param name="propertyName">The property name to which the rule will be applied.</param>
        /// <param name="error">The object value thet may be either a simple string, or a complex object.</param>
        /// <param name="rule">The Func delegate to apply for validation.</param>
        public void Add<T>(string propertyName, object error, Func<T, bool> rule)
        {
            this.Add(new DelegateRule<T>(propertyName, error, rule));
        }

        /// <summary>
        /// Applies the rules in the collection to the specified object.
        /// </summary>
        /// <param name="obj">The object to which to apply the validation rules.</param>
        /// <param name="propertyName">The property name to validate</param>
        /// <returns>The collection of errors obtained from applying the validation rules. If no error occured, the collection is empty.</returns>
        public IEnumerable<object> Apply(object obj, string propertyName)
        {
            List<object> errors = new List<object>();

            foreach (Rule rule in this)
            {
                // A null or empty property name applies every rule; otherwise only rules for that
                // property run, matched case-sensitively.
                if (string.IsNullOrEmpty(propertyName) || rule.PropertyName.Equals(propertyName))
                {
                    if (!rule.Apply(obj))
                    {
                        // One entry per failed rule, so two failing rules on one property give two
                        // errors.
                        errors.Add(rule.Error);
                    }
                }
            }

            return errors;
        }
    }
}

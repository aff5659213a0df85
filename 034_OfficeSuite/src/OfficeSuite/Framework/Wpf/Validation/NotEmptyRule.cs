/*
 * Passes when the named property of the validated object, read by reflection, holds a non-empty
 * string.
 */
using System.Reflection;

namespace OfficeSuite.Framework.Wpf.Validation
{
    public sealed class NotEmptyRule : Rule
    {
        public NotEmptyRule(string propertyName, object error) : base(propertyName, error)
        {
        }

        public override bool Apply(object obj)
        {
            return !string.IsNullOrEmpty(this.GetValue(obj, this.PropertyName));
        }

        private string GetValue(object obj, string propertyName)
        {
            if (obj != null)
            {
                PropertyInfo propertyInfo = obj.GetType().GetProperty(propertyName);
                if (propertyInfo != null)
                {
                    // A property whose value is not a string makes this cast throw.
                    return (string)propertyInfo.GetValue(obj, null);
                }
            }

            // A null object or an unknown property name yields null, so the rule fails.
            return null;
        }
    }
}

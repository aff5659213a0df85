/*
 * Pairs a name with a delegate, so Value re-runs the delegate on every read instead of storing a
 * snapshot.
 */
using System;

namespace OfficeSuite.Framework.Wpf.Validation
{
    public class ValidationProperty
    {
        private readonly Func<object> getValueFactory;

        public ValidationProperty(string name, Func<object> getValueFactory)
        {
            this.Name = name;
            this.getValueFactory = getValueFactory;
        }

        public string Name { get; }

        public object Value
        {
            get => this.getValueFactory();
        }
    }
}

// OfficeSuite.CalculatedProperties' PropertyHelper, which no part holds: written from its callers in this part
// (MailMessageViewModel, MailMessageSecurityViewModel, InvitationViewModelBase).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace OfficeSuite.CalculatedProperties
{
    /// <summary>
    /// Keeps a view model's property values by name and raises PropertyChanged through the owner when one is set.
    /// A calculated property remembers the properties that its getter read; when one of them changes, the
    /// calculated property is raised too.
    /// </summary>
    public sealed class PropertyHelper
    {
        private readonly Action<PropertyChangedEventArgs> onPropertyChanged;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly Dictionary<string, HashSet<string>> dependents = new Dictionary<string, HashSet<string>>();
        private readonly Stack<HashSet<string>> reads = new Stack<HashSet<string>>();

        public PropertyHelper(Action<PropertyChangedEventArgs> onPropertyChanged)
        {
            this.onPropertyChanged = onPropertyChanged;
        }

        public T Get<T>(T defaultValue, [CallerMemberName] string propertyName = null)
        {
            if (reads.Count > 0)
            {
                reads.Peek().Add(propertyName);
            }

            return values.TryGetValue(propertyName, out object value) ? (T)value : defaultValue;
        }

        public void Set<T>(T value, [CallerMemberName] string propertyName = null)
        {
            if (values.TryGetValue(propertyName, out object current) && EqualityComparer<T>.Default.Equals((T)current, value))
            {
                return;
            }

            values[propertyName] = value;
            Raise(propertyName, new HashSet<string>());
        }

        public T Calculated<T>(Func<T> calculate, [CallerMemberName] string propertyName = null)
        {
            if (reads.Count > 0)
            {
                reads.Peek().Add(propertyName);
            }

            var sources = new HashSet<string>();
            reads.Push(sources);
            try
            {
                return calculate();
            }
            finally
            {
                reads.Pop();
                foreach (string source in sources)
                {
                    if (!dependents.TryGetValue(source, out HashSet<string> names))
                    {
                        dependents[source] = names = new HashSet<string>();
                    }

                    names.Add(propertyName);
                }
            }
        }

        private void Raise(string propertyName, HashSet<string> raised)
        {
            if (!raised.Add(propertyName))
            {
                return;
            }

            onPropertyChanged(new PropertyChangedEventArgs(propertyName));
            if (dependents.TryGetValue(propertyName, out HashSet<string> names))
            {
                foreach (string dependent in new List<string>(names))
                {
                    Raise(dependent, raised);
                }
            }
        }
    }
}

using System;

namespace MiraLor.Dialogs
{
    /// <summary>
    /// One configuration the developer dialog can show: its name and what shows it.
    /// </summary>
    public class NameActionPair
    {
        public NameActionPair(string name, Action action)
        {
            Name = name;
            Action = action;
        }

        public string Name { get; }

        public Action Action { get; }
    }

    /// <summary>
    /// One data-layer variable of the tag manager (its name and its current value), editable in the
    /// developer dialog.
    /// </summary>
    public class SetupVariableItem
    {
        public SetupVariableItem(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public string Value { get; set; }
    }

    /// <summary>
    /// What evaluating a configuration gave, and whether it equals the built-in default (null when
    /// there is nothing to compare with).
    /// </summary>
    public class EvaluatedValue
    {
        public EvaluatedValue(string value, bool? isDefault)
        {
            Value = value;
            IsDefault = isDefault;
        }

        public string Value { get; }

        public bool? IsDefault { get; }
    }
}

/*
 * Base for view models that keep per-property validation errors and report them through
 * INotifyDataErrorInfo. ValidationRules maps a property name to a function that returns
 * ValidationResults. ValidateAndSet and Validate(string) run one rule, while toggling
 * RunValidation either reruns every rule or clears every error. Each change to the error
 * dictionary raises ErrorsChanged and a PropertyChanged for HasErrors, and HasErrors also counts
 * errors in ValidatableChildren.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.Validation;

public abstract class ValidatableBase : BindableBase, INotifyDataErrorInfo
{
    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;
    /// <summary>
    /// Error messages keyed by property name; a key exists only while that property has at least
    /// one error.
    /// </summary>
    private readonly IDictionary<string, IList<string>> errors = new Dictionary<string, IList<string>>();
    private bool runValidation = true;

    protected bool RunValidation
    {
        get => runValidation;
        set
        {
            // Only a real change revalidates or clears: switching on reruns every rule, switching
            // off wipes the existing errors.
            if (runValidation != value)
            {
                runValidation = value;
                if (runValidation)
                {
                    ValidateEverything();
                }
                else
                {
                    ClearErrors();
                }
            }
            // Children are updated even when this object's flag already had the value, so their
            // state follows the parent on every assignment.
            foreach (var child in ValidatableChildren)
            {
                child.RunValidation = value;
            }
        }
    }

    public virtual IEnumerable<ValidatableBase> ValidatableChildren { get; } = Enumerable.Empty<ValidatableBase>();

    protected Dictionary<string, Func<object?, IEnumerable<ValidationResult>>> ValidationRules { get; } = new();

    private bool ValidateEverything()
    {
        var noErrors = true;
        ClearErrors();

        if (ValidationRules != null)
        {
            // Rules whose name matches no public property of the runtime type are skipped; passing
            // properties leave no entry because errors were cleared first.
            foreach (var (name, func) in ValidationRules)
            {
                var property = GetType().GetProperty(name);
                if (property != null)
                {
                    var value = property.GetValue(this);
                    var errors = func(value);

                    if (errors.Any())
                    {
                        SetErrors(name, errors);
                        noErrors = false;
                    }
                }
            }
        }

        return noErrors;
    }

    private bool Validate<T>(T value, string propertyName)
    {
        var noErrors = true;

        // Without a rule for the name, nothing changes and the result is true.
        if (ValidationRules?.TryGetValue(propertyName, out var func) == true)
        {
            var errors = func(value);

            if (errors.Any())
            {
                SetErrors(propertyName, errors);
                noErrors = false;
            }
            else
            {
                // A passing rule removes any old errors and still raises ErrorsChanged, even when
                // nothing was stored.
                this.errors.Remove(propertyName);
                RaiseErrorsChanged(propertyName);
            }
        }

        return noErrors;
    }

    protected bool Validate(string propertyName)
    {
        var noErrors = true;
        // Reads the current value through reflection, so the property must be public on the
        // runtime type; when validation is off the result is true.
        if (RunValidation)
        {
            var property = GetType().GetProperty(propertyName);
            if (property is not null)
            {
                var value = property.GetValue(this);
                noErrors = Validate(value, propertyName);
            }
        }


        return noErrors;
    }

    protected bool ValidateAndSet<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
    {
        if (RunValidation)
        {
            // The incoming value is checked before SetProperty stores it, so errors describe the
            // new value; it is stored whether or not it passes, and rules run even when the value
            // is unchanged.
            Validate(value, propertyName);
        }

        return SetProperty(ref storage, value, propertyName);
    }

    private void ClearErrors()
    {
        // Names are copied before Clear so that notifications can be raised for each property that
        // had errors.
        var propertyNames = errors.Keys.ToList();
        errors.Clear();
        propertyNames.ForEach(name =>
        {
            RaisePropertyChanged(name);
            RaiseErrorsChanged(name);
        });
    }

    private void SetErrors(string propertyName, IEnumerable<ValidationResult> validationResults)
    {
        var errorList = validationResults.Select(x => x.ErrorMessage).ToList();

        errors[propertyName] = errorList!;
        RaiseErrorsChanged(propertyName);
    }

    private void RaiseErrorsChanged(string propertyName)
    {
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        RaisePropertyChanged(nameof(HasErrors));
    }

    public IEnumerable GetErrors(string? propertyName)
    {
        IEnumerable? retVal = null;
        if (!string.IsNullOrEmpty(propertyName))
        {
            // Unknown names yield an empty sequence; a null or empty name is never looked up.
            retVal = !errors.TryGetValue(propertyName, out var error) ? Enumerable.Empty<string>() : error;
        }

        return retVal!;
    }

    /// <summary>
    /// Recursive: any descendant child with errors makes this true.
    /// </summary>
    public bool HasErrors => errors.Count > 0 || ValidatableChildren.Any(d => d.HasErrors);
}

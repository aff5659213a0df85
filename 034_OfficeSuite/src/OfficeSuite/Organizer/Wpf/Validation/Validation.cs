/*
 * Holds validation rules and per-property errors for a separate IValidationSource object and
 * raises that object's notifications. AddRule registers one function per property name. Validate()
 * clears everything and runs each rule against the current value of the matching public property,
 * while Validate(name, value) checks one supplied value. Each stored or removed error set calls
 * back into the source with RaiseErrorsChanged and a PropertyChanged for HasErrors, so the source
 * can forward them to bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using OfficeSuite.Framework.Wpf.Validation;

namespace OfficeSuite.Organizer.Wpf.Validation;

public sealed class Validation : IValidation
{
    public Validation(IValidationSource validatable)
    {
        this.validatable = validatable;
    }

    public bool EnableValidation
    {
        get => enableValidation;
        set
        {
            // Only a real change acts: turning on reruns every rule, turning off drops all errors.
            if (enableValidation != value)
            {
                enableValidation = value;
                if (enableValidation)
                {
                    Validate();
                }
                else
                {
                    ClearErrors();
                }
            }
        }
    }

    private readonly IValidationSource validatable;

    private Dictionary<string, Func<object?, IEnumerable<ValidationResult>>> ValidationRules { get; } = new();
    private IEnumerable<ValidationProperty>? validationProperties;
    private readonly IDictionary<string, IList<string>> errors = new Dictionary<string, IList<string>>();
    private bool enableValidation = true;

    public void AddRule(string propertyName, Func<object?, IEnumerable<ValidationResult>> rule)
    {
        // A second rule for the same name replaces the first.
        ValidationRules![propertyName] = rule;
    }

    public bool Validate()
    {
        var noErrors = true;
        ClearErrors();
        if (ValidationRules != null)
        {
            // Properties without a rule are skipped, and rules whose name matches no public
            // property never run here.
            foreach (var validationProperty in GetValidationProperties())
            {
                if (ValidationRules.TryGetValue(validationProperty.Name, out var func))
                {
                    var errors = func(validationProperty.Value);
                    if (errors.Any())
                    {
                        SetErrors(validationProperty.Name, errors);
                        noErrors = false;
                    }
                }
            }
        }

        return noErrors;
    }

    private IEnumerable<ValidationProperty> GetValidationProperties()
    {
        // The property list of the source's runtime type is read once and cached; each entry reads
        // the live value from the source when asked.
        if (validationProperties == null)
        {
            var validationProperties = new List<ValidationProperty>();
            var properties = validatable.GetType().GetProperties();
            foreach (var propertyInfo in properties)
            {
                validationProperties.Add(
                    new ValidationProperty(
                        propertyInfo.Name, 
                        () => propertyInfo.GetValue(validatable)));
            }

            this.validationProperties = validationProperties;
        }

        return validationProperties;
    }

    public bool Validate(string propertyName, object? value)
    {
        var noErrors = true;
        if (ValidationRules?.TryGetValue(propertyName, out var func) == true)
        {
            // The value comes from the caller rather than from the source, so it can be checked
            // before it is stored.
            var errors = func(value);

            if (errors.Any())
            {
                SetErrors(propertyName, errors);
                noErrors = false;
            }
            else
            {
                // A passing rule drops old errors and still notifies, even when none were stored.
                this.errors.Remove(propertyName);
                RaiseErrorsChanged(propertyName);
            }
        }

        return noErrors;
    }

    private void ClearErrors()
    {
        var propertyNames = errors.Keys.ToList();
        errors.Clear();
        // Only PropertyChanged is raised for each cleared property here, not ErrorsChanged.
        foreach (var propertyName in propertyNames)
        {
            validatable.RaisePropertyChanged(propertyName);
        }

        // HasErrors is announced once, and only when at least one error set was removed.
        if (propertyNames.Count > 0)
        {
            validatable.RaisePropertyChanged(nameof(HasErrors));
        }
    }

    private void SetErrors(string propertyName, IEnumerable<ValidationResult> validationResults)
    {
        var errorList = validationResults.Select(x => x.ErrorMessage).ToList();

        // Any previous list for the name is replaced, and null error messages stay in the new
        // list.
        errors[propertyName] = errorList!;
        RaiseErrorsChanged(propertyName);
    }

    private void RaiseErrorsChanged(string propertyName)
    {
        validatable.RaiseErrorsChanged(new DataErrorsChangedEventArgs(propertyName));
        validatable.RaisePropertyChanged(nameof(HasErrors));
    }

    public IEnumerable GetErrors(string? propertyName)
    {
        IEnumerable retVal;
        if (string.IsNullOrEmpty(propertyName))
        {
            // A null or empty name returns a snapshot array of all name-to-messages entries.
            retVal = errors.ToArray()! ;
        }
        else
        {
            // Unknown names yield an empty sequence.
            retVal = errors.TryGetValue(propertyName, out var error) ? error : Enumerable.Empty<string>();
        }

        return retVal;
    }
    public bool HasErrors => errors.Count > 0;
}

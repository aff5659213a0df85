/*
 * Tracks whether an edit view model's values differ from a saved baseline. A subclass exposes its
 * current values through ChangeableProperties. SetInitialChangableProperties copies them into
 * InitialProperties, and HasChanges and IsPropertyChanged then compare the live values against
 * that copy. Until the baseline is taken, both checks log an error and report no change.
 */
using OfficeSuite.Framework;
using Prism.Mvvm;

namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments;

public abstract class ChangeTrackingViewModel : BindableBase
{
    protected readonly ILogger logger;
    
    protected ChangeTrackingViewModel(ILogger logger)
    {
        this.logger = logger;
    }

    public virtual bool HasChanges
    {
        get
        {
            if (InitialProperties == null)
            {
                logger.LogError("Event HtmlEditor was not initialized. There was an error in the javascript");
                return false;
            }

            // Values are compared by position, so this relies on both dictionaries enumerating
            // their values in the same order.
            return !ListsEqual(ChangeableProperties.Values.ToList(), InitialProperties.Values.ToList());
        }
    }

    protected abstract IDictionary<string, object> ChangeableProperties { get; }

    public bool IsPropertyChanged(string propertyName)
    {
        var result = false;

        if (InitialProperties is null)
        {
            logger.LogError($"The property {propertyName} was not present. Because the dictionary {nameof(InitialProperties)} is NULL");
            return result;
        }

        if (!InitialProperties.TryGetValue(propertyName, out var initialValueObj))
        {
            logger.LogError($"The property {propertyName} was not present in the {nameof(InitialProperties)} dictionary");
            return result;
        }

        if (ChangeableProperties is null)
        {
            logger.LogError($"The property {propertyName} was not present. Because the dictionary {nameof(ChangeableProperties)} is NULL");
            return result;
        }

        if (!ChangeableProperties.TryGetValue(propertyName, out var changedValueObj))
        {
            logger.LogError($"The property {propertyName} was not present in the {nameof(ChangeableProperties)} dictionary");
            return result;
        }

        // object.Equals handles nulls and compares boxed values such as ints by value, so two
        // nulls count as unchanged and 5 against 5 is unchanged.
        result = !Equals(initialValueObj, changedValueObj);
        
        return result;
    }

    protected IDictionary<string, object> InitialProperties { get; private set; }

    public virtual void SetInitialChangableProperties()
    {
        InitialProperties = new Dictionary<string, object>(ChangeableProperties);
    }

    public void CopyInitialPropertiesTo(ChangeTrackingViewModel viewModel)
    {
        // The other instance gets the same baseline as its own copy. This throws if this instance
        // has no baseline yet, because the dictionary constructor rejects null.
        viewModel.InitialProperties = new Dictionary<string, object>(InitialProperties);
    }
    
    private static bool ListsEqual(List<object> src, List<object> dst)
    {
        // Check if the lengths of the lists are the same
        if (src.Count != dst?.Count)
            return false;

        // Compare each element of the lists
        for (var i = 0; i < src.Count; i++)
        {
            // Two nulls count as equal, while a null on one side only, or Equals returning false,
            // ends the comparison. For example, [1, null] against [1, null] is true and [null]
            // against [2] is false.
            if (!(src[i]?.Equals(dst[i]) ?? false))
            {
                if (src[i] != null || dst[i] != null)
                    return false;
            }
        }

        // If all elements are equal, return true
        return true;
    }
}

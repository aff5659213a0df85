/*
 * Base for every banderol view model: it gives an automation id taken from the runtime type name
 * and an empty OnClosed hook that subclasses may override.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using Prism.Mvvm;

namespace MiraLor.Banderols.UI;

public abstract class BanderolViewModel : BindableBase
{
    private const string ViewModelSuffix = "ViewModel";

    public virtual string AutomationId => AutomationIdOf(GetType());

    internal static string AutomationIdOf(Type type)
    {
        var name = type.Name;
        // An ordinal match, so "TrialBanderolViewModel" yields "TrialBanderol", and a name without
        // the suffix comes back unchanged.
        return name.EndsWith(ViewModelSuffix, StringComparison.Ordinal)
            ? name[..^ViewModelSuffix.Length]
            : name;
    }

    public virtual void OnClosed()
    {
    }
}

using System.Windows;
using Microsoft.Xaml.Behaviors;
using EventTrigger = Microsoft.Xaml.Behaviors.EventTrigger;
using TriggerAction = Microsoft.Xaml.Behaviors.TriggerAction;

namespace OfficeSuite.Organizer.Wpf.Actions;

/// <summary>
/// Wires a view model's interaction request to a trigger action on the view that shows it, as a
/// trigger of the view's own.
/// </summary>
public static class InteractionTriggers
{
    /// <summary>
    /// Runs <paramref name="action"/>, attached to <paramref name="element"/>, each time
    /// <paramref name="request"/> is raised; the trigger returned can follow another request
    /// through its SourceObject.
    /// </summary>
    public static EventTrigger AttachInteraction(this FrameworkElement element, object request, TriggerAction action)
    {
        var trigger = new EventTrigger("Raised") { SourceObject = request };
        action.Attach(element);
        trigger.Actions.Add(action);
        Interaction.GetTriggers(element).Add(trigger);
        return trigger;
    }
}

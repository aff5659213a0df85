using System;

namespace MiraLor;

/// <summary>
/// What a command bound to a control's event receives: the event's arguments and the command
/// parameter that the binding gives.
/// </summary>
public class EventToCommandArgs
{
    public EventToCommandArgs(EventArgs eventArgs, object commandParameter)
    {
        EventArgs = eventArgs;
        CommandParameter = commandParameter;
    }

    public EventArgs EventArgs { get; }

    public object CommandParameter { get; }
}

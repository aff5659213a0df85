/*
 * XAML trigger action that focuses its target control, or does nothing when no target is set.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls;

namespace MiraLor.Utils;

public class FocusTrigger : TargetedTriggerAction<Control>
{
    protected override void Invoke(object parameter)
    {
        if (Target == null)
            return;

        Target.Focus();
    }
}

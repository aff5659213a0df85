/*
 * Sets IsPressed on touch down and clears it on touch up, and raises IsPressedChanged after every
 * IsPressed change, whatever caused it.
 */
using System;
using System.Windows;
using System.Windows.Input;

#nullable disable
namespace MiraLor.Controls;

public class MSTouchButton : System.Windows.Controls.Button
{
    public event EventHandler IsPressedChanged;

    protected override void OnIsPressedChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnIsPressedChanged(e);
        // Reading the handler into a local first keeps an unsubscribe between the check and the
        // call from invoking null.
        EventHandler isPressedChanged = this.IsPressedChanged;
        if (isPressedChanged == null)
            return;
        isPressedChanged(this, new EventArgs());
    }

    protected override void OnTouchDown(TouchEventArgs e)
    {
        base.OnTouchDown(e);
        this.IsPressed = true;
    }

    protected override void OnTouchUp(TouchEventArgs e)
    {
        base.OnTouchUp(e);
        this.IsPressed = false;
    }
}

using System.Windows;

namespace MiraLor.ResourceManagement;

/// <summary>
/// Decorate controls. Finds its corresponding <see cref="RibbonControlDescriptor"/> object
/// and decorates the control with properties values such as title, icon, automation id etc.
/// </summary>
internal abstract class RibbonControlEnhancer
{
    /// <summary>
    /// Applies the whole description found for controlId to the control.
    /// </summary>
    internal abstract void Enhance(DependencyObject control, string controlId);

    internal abstract void EnhanceTooltip(DependencyObject control, string controlId);

    /// <summary>
    /// Lets the caller choose an enhancer for a control. The shown implementations test only the
    /// control type.
    /// </summary>
    internal abstract bool IsSuitable(DependencyObject control, string controlId);

    internal abstract void EnhanceImage(DependencyObject control, string controlId);

    protected abstract void EnhanceTooltip(DependencyObject control, RibbonControlDescriptor descriptor);

    protected abstract void EnhanceImage(DependencyObject control, RibbonControlDescriptor descriptor);

    protected abstract void EnhanceTitle(DependencyObject control, RibbonControlDescriptor descriptor);

    protected abstract void EnhanceCommand(DependencyObject control, RibbonControlDescriptor descriptor);

    protected abstract void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor);
}

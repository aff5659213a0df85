/*
 * Base for ink tool view models that holds the editor interface their brush changes are sent to.
 */
namespace MiraLor.Controls;

internal abstract class BaseInkPropertiesViewModel : ViewModelBase
{
    protected readonly IInkEdit Implementer;

    public BaseInkPropertiesViewModel(IInkEdit implementer)
    {
        this.Implementer = implementer;
    }
}

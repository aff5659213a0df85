/*
 * Exposes a shape's fill to the UI through solid and gradient child view models, edit permissions
 * and a command that changes the fill type. A fill-type change runs through SetShapeFillProperty
 * with commit set. OnFillTypeChangedPrv then raises notifications, rebuilds the child that matches
 * the new type and calls the OnFillTypeChanged hook. Property changes raised by the solid child
 * are raised again from this view model under the same property name.
 */
using System;
using System.Linq;
using System.Windows.Input;
using DocumentLibrary;
using QuareFen.Wpf.Utils;

namespace MiraLor.Controls;

public abstract class BaseShapeFillPropertiesViewModel<T> : BaseShapePropertiesViewModel<T>
        where T : IShapeEditor
{
    #region Properties
    private SolidFillViewModel<T>? solid;
    public SolidFillViewModel<T>? Solid
    {
        get => solid;
        set => SetProperty(ref solid, value);
    }

    private GradientFillViewModel<T>? gradient;
    public GradientFillViewModel<T>? Gradient
    {
        get => gradient;
        set => SetProperty(ref gradient, value);
    }
    #endregion


    #region Constructoors
    public BaseShapeFillPropertiesViewModel(IShapeGenericEdit<T> implementer) : base(implementer)
    {
        solid = new SolidFillViewModel<T>(Implementer!);
        // Only the solid child is subscribed here, so its property names surface on this view
        // model; the gradient child is not subscribed.
        solid.PropertyChanged += OnChildPropertyChanged;
        gradient = new GradientFillViewModel<T>(Implementer!);
    }
    protected void OnChildPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {        
        NotifyPropertyChanged(e.PropertyName);
    }
    #endregion

    #region Permissions
    /// <summary>
    /// No fill types are passed, so CheckImplementer accepts any current fill type and the editor
    /// is asked directly.
    /// </summary>
    public bool CanEditGradient => GetShapeFillProperty(() => IShapeEditor.canSetGradientFill());
    public bool CanEditPicture => GetShapeFillProperty(() => IShapeEditor.canSetPictureFill());
    public bool CanEditPattern => GetShapeFillProperty(() => IShapeEditor.canSetPatternFill());
    #endregion

    #region SetFill
    /// <summary>
    /// The command runs only when the argument is a FillType that differs from the current one, or
    /// when the selection does not share one kind of fill. For example, choosing solid while every
    /// selected shape is already solid does nothing. FillType.MIN_VALUE removes the fill instead of
    /// setting a type.
    /// </summary>
    public ICommand SetFillTypeCmd => new DelegateCommand(arg =>
    {
        if (arg is FillType type &&
            (type != FillType || !SelectionHasSameKindOfFill))
        {
            SetShapeFillProperty(() =>
            {
                if (type == FillType.MIN_VALUE)
                {
                    IShapeEditor.removeFill();
                }
                else
                {
                    IShapeEditor.setFillType(type);
                }
            }, true);
            // This runs after the setter has committed, so FillType already reads the new value.
            OnFillTypeChangedPrv();
        }
    });

    private void OnFillTypeChangedPrv()
    {
        NotifyPropertyChanged(nameof(FillType));
        NotifyPropertyChanged(nameof(SelectionHasSameKindOfFill));

        // Only the child that matches the new type is replaced. For example, switching to a
        // gradient type leaves Solid as the earlier instance. A rebuilt Solid has to be subscribed
        // again for its changes to be forwarded.
        if (FillType == FillType.FILL_SOLID)
        {
            Solid = new SolidFillViewModel<T>(Implementer!);
            Solid.PropertyChanged += OnChildPropertyChanged;
        }
        else if (GradientFillViewModel<IShapeEditor>.GRADIENT_TYPES.Contains(FillType))
        {
            Gradient = new GradientFillViewModel<T>(Implementer!);
        }

        OnFillTypeChanged();
    }

    /// <summary>
    /// Called after the fill type has changed and the matching solid or gradient
    /// child view model has been rebuilt. Derived classes can override this.
    /// </summary>
    protected virtual void OnFillTypeChanged() { }

    #endregion

}

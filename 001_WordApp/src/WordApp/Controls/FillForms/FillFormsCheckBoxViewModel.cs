/*
 * Wraps a checkbox form field so it can be toggled through the model's editor view, takes a
 * slightly enlarged hit rectangle, and counts as equal only when the checked state also matches.
 */
using System.Windows;

namespace WordApp.Controls.FillForms;

public class FillFormsCheckBoxViewModel : FillFormsViewModelBase
{
    public FillFormsCheckBoxViewModel(FillFormsViewModelHolder holder, quarefen.wordbe.FormFieldInfo formField) : base(holder, formField)
    {
    }

    public void Toggle()
    {
        BasePresenterViewModel.Model.getEditorView().toggleCheckboxCheckedState(FormField);
    }

    protected override Rect UpdateRectImpl()
    {
        Rect rect = base.UpdateRectImpl();
        // Grows the rectangle by 2 on every side, so a 10×10 box at (0,0) becomes 14×14 at
        // (-2,-2).
        rect.Inflate(2, 2);

        return rect;
    }

    public override bool Equals(FillFormsViewModelBase other)
    {
        if (base.Equals(other))
        {
            // Compares checked state only after the base comparison succeeds.
            return FormField.isChecked().Equals(other.FormField.isChecked());
        }

        return false;
    }
}

/*
 * Text box form field view model whose rectangle update returns Rect.Empty instead of the base
 * class's computed rectangle.
 */
using System.Windows;

namespace WordApp.Controls.FillForms;

public class FillFormsTextBoxViewModel : FillFormsViewModelBase
{
    public FillFormsTextBoxViewModel(FillFormsViewModelHolder holder, quarefen.wordbe.FormFieldInfo formField) : base(holder, formField)
    {
    }
    
    protected override Rect UpdateRectImpl() =>
        Rect.Empty;
}

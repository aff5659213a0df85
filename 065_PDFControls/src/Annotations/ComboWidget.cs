namespace PDF.Controls.Annotations
{
    /// <summary>
    /// The view of a combo box field's widget: its chosen or typed value is edited as a text
    /// field's (TextWidget); its list opens in DropDownView.
    /// </summary>
    public class ComboWidget : TextWidget
    {
    }
}

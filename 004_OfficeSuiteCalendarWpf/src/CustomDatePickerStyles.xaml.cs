/*
 * Gives the partial ResourceDictionary class a public parameterless constructor with an empty
 * body.
 */
using System.Windows;

public partial class CustomDatePicker : ResourceDictionary
{
    public CustomDatePicker()
    {
    }
}

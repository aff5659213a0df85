/*
 * Holds one pivot-table field for the side bar. Set copies the field's name, number format and
 * numeric/date flags from a PivotFieldUIData, stores its position and toggle command, and clears
 * the check. Assigning a new Name rebuilds DisplayName by flattening line breaks and doubling
 * underscores, then notifies both properties. IsChecked notifies only on a real change.
 */
namespace Spreadsheet.ViewModels.SideBars.PivotTables;

using OfficeSuite.Localization.Resources;

using System;
using System.ComponentModel;
using System.Windows.Input;

/// <summary>
/// Represents a pivot field
/// </summary>
public class PivotField : INotifyPropertyChanged
{
    private string _name;
    private bool is_checked;

    public string Name
    {
        get { return _name; }
        set
        {
            if (_name != value)
            {
                _name = value;
                // Order matters: line breaks become spaces before escaping, so "a_b\r\nc" becomes
                // "a__b c".
                DisplayName = EscapeName(OneLine(_name));
                RaisePropertyChanged("Name");
                RaisePropertyChanged("DisplayName");
            }
        }
    }
    public string DisplayName { get; set; }
    public uint Index { get; set; }
    /// <summary>
    /// One-based from Index, so the field at Index 0 gets "PivotFieldCheckBox1".
    /// </summary>
    public string AutomationId { get { return "PivotFieldCheckBox" + (Index + 1); } }

    public bool IsChecked
    {
        get { return is_checked; }
        set
        {
            if (value != is_checked)
            {
                is_checked = value;
                RaisePropertyChanged("IsChecked");
            }
        }
    }

    public ExcelLibInterop.NumberFormat NumberFormat { get; set; }

    public ICommand ToggleField { get; set; }

    public bool IsNumeric { get; internal set; }
    public bool IsDate { get; internal set; }
    public AxisFieldsViewModel Owner { get; internal set; }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    public void Set(ExcelLibInterop.PivotFieldUIData el, uint idx, ICommand toggleField)
    {
        Index = idx;
        Name = el.FieldName;
        NumberFormat = el.NumberFormat;
        ToggleField = toggleField;
        IsNumeric = el.IsNumericField;
        IsDate = el.IsDateField;
        // Resets to unchecked, which raises IsChecked only if the field was checked before.
        IsChecked = false;
    }

    internal static string OneLine(string name)
    {
        // The two-character pair is replaced first, so a CRLF yields one space and not two; a null
        // name stays null.
        return name?.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
    }

    private string EscapeName(string name)
    {
        string result = string.Empty;
        foreach (char ch in name)
        {
            // A doubled underscore shows as a literal underscore in WPF content instead of marking
            // an access key.
            if (ch == '_')
            {
                result += "__"; // Add escaping for underscore
            }
            else
            {
                result += ch;
            }
        }
        return result;
    }
}

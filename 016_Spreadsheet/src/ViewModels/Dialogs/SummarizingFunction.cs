/*
 * Pairs a display name with a SubtotalType and builds a UI automation id from the enum name. For
 * example, a value named "average" gives "FunctionAverageItem".
 */
using System;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Dialogs;

class SummarizingFunction
{
    public string DisplayName
    {
        get;
        set;
    }

    public SubtotalType SubtotalType
    {
        get;
        set;
    }

    public string AutomationId
    {
        get
        {
            return "Function" + Pascal(SubtotalType.ToString()) + "Item";
        }
    }

    private static string Pascal(string camelCase)
    {
        return Char.ToUpperInvariant(camelCase[0]) + camelCase.Substring(1);
    }
}

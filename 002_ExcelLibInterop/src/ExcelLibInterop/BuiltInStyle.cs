namespace ExcelLibInterop
{
  /// <summary>
  /// A built-in cell style, by the id that a workbook's cell style records carry for it (the builtinId of the
  /// spreadsheet file format); the engine answers an active cell's style with the same number.
  /// </summary>
  public enum BuiltInStyle
  {
    Normal = 0,
    Comma = 3,
    Currency = 4,
    Percent = 5,
    Comma_0 = 6,
    Currency_0 = 7,
    Note = 10,
    Warning_Text = 11,
    Title = 15,
    Heading_1 = 16,
    Heading_2 = 17,
    Heading_3 = 18,
    Heading_4 = 19,
    Input = 20,
    Output = 21,
    Calculation = 22,
    Check_Cell = 23,
    Linked_Cell = 24,
    Total = 25,
    Good = 26,
    Bad = 27,
    Neutral = 28,
    Accent_1 = 29,
    Accent_1_20 = 30,
    Accent_1_40 = 31,
    Accent_1_60 = 32,
    Accent_2 = 33,
    Accent_2_20 = 34,
    Accent_2_40 = 35,
    Accent_2_60 = 36,
    Accent_3 = 37,
    Accent_3_20 = 38,
    Accent_3_40 = 39,
    Accent_3_60 = 40,
    Accent_4 = 41,
    Accent_4_20 = 42,
    Accent_4_40 = 43,
    Accent_4_60 = 44,
    Accent_5 = 45,
    Accent_5_20 = 46,
    Accent_5_40 = 47,
    Accent_5_60 = 48,
    Accent_6 = 49,
    Accent_6_20 = 50,
    Accent_6_40 = 51,
    Accent_6_60 = 52,
    Explanatory_Text = 53
  }
}

/*
 * Flag set choosing which cell parts an operation covers; bits combine with OR into the grouped
 * values.
 */
using System;

namespace ExcelLibInterop
{
  [Flags]
  public enum DocComponent
  {
    docNone = 0,
    docFormulas = 0x0001,
    docValues = 0x0002,
    docStyles = 0x0008,
    docNumFormatOnly = 0x0004,
    docComments = 0x0010,
    docHyperlinks = 0x0020,
    docDataValidation = 0x0040,

    docContents = docFormulas | docValues,
    docContAndStyles = docFormulas | docValues | docStyles,
    /// <summary>
    /// Sets 0x0001, 0x0004 and 0x0008, giving 0x000D.
    /// </summary>
    docFormulasAndNumberFormats = docFormulas | docNumFormatOnly | docStyles,
    docValuesAndNumberFormats = docValues | docNumFormatOnly | docStyles,
    /// <summary>
    /// Evaluates to 0x007B, leaving out docNumFormatOnly.
    /// </summary>
    docAll = docContents | docStyles | docComments | docHyperlinks |
      docDataValidation
  }
}

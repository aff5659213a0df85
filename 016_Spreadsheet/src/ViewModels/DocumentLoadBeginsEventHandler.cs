/*
 * Delegate marking the start of a document load, carrying plain EventArgs.
 */
using System;

namespace Spreadsheet.ViewModels
{
    internal delegate void DocumentLoadBeginsEventHandler(object sender, EventArgs args);
}

using QuareFen.Formats.Rtf.Interpreter.Interpreter;

namespace OfficeSuite.Organizer.Import.Pst.RtfToHtml
{
    /// <summary>
    /// Interprets an RTF body that wraps HTML (written "fromhtml"); the HTML converter then emits the
    /// wrapped markup itself.
    /// </summary>
    internal class EncapsulatedHtmlInterpreter : RtfInterpreterBase
    {
        public EncapsulatedHtmlInterpreter(RtfInterpreterSettings settings)
            : base(settings)
        {
        }
    }
}

/*
 * Carries the editor's formatting and undo/redo state as raised by
 * CommandStateNotifications.Notify. The colors are WPF Color values, with Transparent used when
 * the source color string was empty. FontName holds only the first family of the HTML font list,
 * with its double quotes trimmed.
 */
using System;
using System.Windows.Media;

namespace OfficeSuite.Mail.Cef
{
    public class CommandsStateEventArgs : EventArgs
    {
        public bool Bold { get; set; }

        public bool Italic { get; set; }

        public bool Strikethrough { get; set; }

        public bool OrderedList { get; set; }

        public bool Underline { get; set; }

        public bool UnorderedList { get; set; }

        public bool JustifyCenter { get; set; }

        public bool JustifyFull { get; set; }

        public bool JustifyLeft { get; set; }

        public bool JustifyRight { get; set; }

        public float FontSize { get; set; }

        public string FontName { get; set; }

        public System.Windows.Media.Color ForeColor { get; set; }

        /// <summary>
        /// Filled from the BackColor field of the incoming JSON.
        /// </summary>
        public System.Windows.Media.Color HighlightColor { get; set; }

        public bool CanUndo { get; set; }

        public bool CanRedo { get; set; }
        public bool IsRtl { get; set; }
        public bool HasSelection { get; set; }
        public bool IsInCodeView { get; set; }
    }
}

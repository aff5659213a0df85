using System.Collections.Generic;
using PDFCommon.Enums;

namespace PDFEditorApp.ViewModels
{
    public partial class WidgetOptionsCheckableButtonsBase
    {
        /// <summary>The glyphs that a check box or radio button may show when it is on.</summary>
        public IEnumerable<ButtonCaption> ButtonStyleOptions => new[] { ButtonCaption.Check, ButtonCaption.Circle, ButtonCaption.Cross, ButtonCaption.Diamond, ButtonCaption.Square, ButtonCaption.Star };
    }
}

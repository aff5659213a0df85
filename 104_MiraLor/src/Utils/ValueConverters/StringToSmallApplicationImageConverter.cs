using System.Collections.Generic;

namespace MiraLor.Utils.ValueConverters;
using QuareFen.Localization.Resources;
using OfficeSuite.Localization;

public class StringToSmallApplicationImageConverter : StringToApplicationImageConverter
{
    /// <summary>
    /// This map replaces the base one entirely. So PDFEditor gets no small icon here, and
    /// TelreZo and OfficeSuite get small icons the large map lacks.
    /// </summary>
    protected override Dictionary<Module, string> ApplicationImageMappings { get; } = new()
    {
        { Module.Documents, "Docs_Icon_comparison_TWCC" },
        { Module.Email, "Mail_Icon_comparison_TWCC" },
        { Module.PDFOfficeSuite, "PDF_Icon_comparison_TWCC" },
        { Module.Sheets, "Sheets_Icon_comparison_TWCC" },
        { Module.Slides, "Slides_Icon_comparison_TWCC" },
        { Module.TelreZo, "ic_TelreZo_logo_background" },
        { Module.OfficeSuite, "Icon_DraraTor_Paywalls_small" }
    };
}

using System;

namespace OfficeSuite.ApplicationLauncher.ViewModels
{
    /// <summary>
    /// The survey's address; the launcher appends the language code to it.
    /// </summary>
    public interface ISurveyUrl
    {
        Uri SurveyUrl { get; }
    }
}

using System;
using System.Collections.Generic;

namespace MiraLor.ModulesAdapters.Core.Definitions
{
    /// <summary>
    /// The proofing dialog's options in their older binary-stored form: four lists of settings, each a setting's
    /// name and its value.
    /// </summary>
    [Serializable]
    public class DialogProofOptionsSettings
    {
        public List<KeyValuePair<string, string>> AutoCorrectSettingsList { get; set; }

        public List<KeyValuePair<string, string>> AutoFormatSettingsList { get; set; }

        public List<KeyValuePair<string, string>> CorrectSpellingSettingsList { get; set; }

        public List<KeyValuePair<string, string>> SpellingOptionsSettingsList { get; set; }
    }

    /// <summary>
    /// The proofing dialog's options as they are stored in JSON.
    /// </summary>
    public class DialogProofOptionsSettings2
    {
        public List<KeyValuePair<string, string>> AutoCorrectSettingsList { get; set; }

        public List<KeyValuePair<string, string>> AutoFormatSettingsList { get; set; }

        public List<KeyValuePair<string, string>> CorrectSpellingSettingsList { get; set; }

        public List<KeyValuePair<string, string>> SpellingOptionsSettingsList { get; set; }
    }
}

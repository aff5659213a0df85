namespace OfficeSuite.BrivoVia.Data.Translation;

/// <summary>
/// Asks the translation service to translate a document of the given extension into the target language.
/// </summary>
public class DocumentTranslationRequest
{
    public string SrcExt { get; set; }

    public string SrcLang { get; set; }

    public string TargetLang { get; set; }

    public string TargetFileName { get; set; }
}

/// <summary>
/// The state of a document translation: where to upload the source, how long to wait before asking
/// again, and, once finished, where to download the translation and how many characters it charged.
/// </summary>
public class DocumentTranslationResponse
{
    public string TaskId { get; set; }

    public FileTranslateStatus Status { get; set; }

    public string UploadUrl { get; set; }

    public string DownloadUrl { get; set; }

    public int StatusPollIntervalMs { get; set; }

    public int CharacterCharged { get; set; }

    public TranslationError Error { get; set; }

    public string ErrorText { get; set; }
}

/// <summary>
/// A text translation request; no caller sends one yet.
/// </summary>
public class TextTranslationRequest
{
}

/// <summary>
/// A text translation's answer; no caller reads one yet.
/// </summary>
public class TextTranslationResponse
{
}

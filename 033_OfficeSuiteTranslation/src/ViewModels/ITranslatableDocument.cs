/*
 * Document side of translation: word count, protection flag, content type, saved copies and the
 * output file name.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace OfficeSuite.Translation.ViewModels;

public interface ITranslatableDocument
{
    string Title { get; }
    /// <summary>
    /// Used with a leading dot: it is appended to temporary file names and trimmed to form the
    /// source extension.
    /// </summary>
    string RealContentType { get; }
    string DefaultContentType { get; }
    bool HasProtection { get; }
    Task<int> GetWordsCount();
    Task<FileInfo> SaveCopyForTranslation(Func<FileInfo> createTempFileFn);
    Task<FileInfo> SaveCopyForExternalService(Func<FileInfo> createTempFileFn, bool validateFile);
    string GetTranslatedFileName(SupportedLanguage sourceLanguage, SupportedLanguage destinationLanguage);
}

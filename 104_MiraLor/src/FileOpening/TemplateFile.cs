/*
 * Read-only holder for a template's path, file name and language, fixed at construction.
 */
namespace MiraLor.FileOpening;

public class TemplateFile(string filePath, string templateFileName, string templateLanguage)
{
	public string Path { get; } = filePath;

	public string TemplateFileName { get; } = templateFileName;

	public string Language { get; } = templateLanguage;
}

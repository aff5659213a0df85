/*
 * Declares a source that supplies the quick-sign configuration to callers.
 */
namespace OfficeSuite.TagManager.PDFExtra
{
	public interface IQuickSignConfigProvider
	{
		QuickSignConfiuration GetQuickSignConfig();
	}
}

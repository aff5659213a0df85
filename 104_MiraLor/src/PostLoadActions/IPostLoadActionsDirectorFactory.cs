/*
 * Builds a post-load action director from a language name and a first-launch flag.
 */
namespace MiraLor.PostLoadActions
{
public interface IPostLoadActionsDirectorFactory
{
    IPostLoadActionDirector Create(string fourLetterISOLanguageName, bool isFirstModuleLaunch);
}
}

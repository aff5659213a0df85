/*
 * Exposes the current AI assistant configuration as a property.
 */
using OfficeSuite.TagManager.AIAssistant;

namespace MiraLor.TagManager.Providers.AIAssistant;

public interface IAIAssistantConfigProvider
{
    AIAssistantConfiguration AIAssistantConfiguration { get; }
}

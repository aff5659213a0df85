/*
 * Declares a single parameterless call that registers click analytics.
 */
namespace MiraLor
{
    public interface IClickAnalyticsRegistrar
    {
        void RegisterClickAnalytics();
    }
}

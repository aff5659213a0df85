/*
 * One setting that reports unsaved change and writes its value out to a context.
 */
#nullable enable

namespace QuareFen.Presentation.Settings
{
    public interface ISettingValue
    {
        bool IsDirty { get; }
        void UpdateSource(object context);
    }
}

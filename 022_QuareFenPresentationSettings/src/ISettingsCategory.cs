/*
 * A named group of settings that can be validated asynchronously and written to a context.
 */
#nullable enable
using System.Threading.Tasks;

namespace QuareFen.Presentation.Settings
{
    public interface ISettingsCategory
    {
        object Name { get; }

        Task<bool> Validate();
        void UpdateSource(object context);
    }
}

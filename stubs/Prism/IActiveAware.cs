// Stand-in for Prism (Prism.Core), which no registry serves here: only the members the suite calls.
using System;

namespace Prism
{
    /// <summary>An object that can be switched active or inactive, telling listeners when it changes.</summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}

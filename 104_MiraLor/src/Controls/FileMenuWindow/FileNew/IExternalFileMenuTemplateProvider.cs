using System;
using System.Collections.Generic;

namespace MiraLor.Controls.FileMenuWindow.FileNew
{
    /// <summary>
    /// Templates that come from outside the built-in set.
    /// </summary>
    public interface IExternalFileMenuTemplateProvider
    {
        /// <summary>
        /// Fired when the templates change.
        /// </summary>
        event EventHandler Changed;

        /// <summary>
        /// Gets the templates.
        /// </summary>
        IEnumerable<ExternalFileMenuTemplate> GetTemplates();
    }
}

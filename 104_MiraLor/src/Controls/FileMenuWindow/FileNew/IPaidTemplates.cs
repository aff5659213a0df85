using System.Collections.Generic;

namespace MiraLor.Controls.FileMenuWindow.FileNew
{
    /// <summary>
    /// Looks up paid templates and the in-app purchase id that unlocks each one.
    /// </summary>
    public interface IPaidTemplates
    {
        /// <summary>
        /// Verifies whether the template with the given id is a paid template or not. If it exists, it passes out the data as well.
        /// </summary>
        /// <param name="templateId">The id for the template.</param>
        /// <param name="templateData"> The data for the template.</param>
        /// <returns>true if the templates with the given id is paid one, else false.</returns>
        bool IsPaid(string templateId, out TemplateData templateData);

        /// <summary>
        /// Maps template ids to in-app ids, one list entry for each paid id given.
        /// </summary>
        IList<string> GetInAppsByTemplateIds(IEnumerable<string> templateIds);

        /// <summary>
        /// The in-app id for a single template id.
        /// </summary>
        string GetInAppByTemplateId(string templateId);
    }
}

/*
 * Answers whether a template ID is paid, and which in-app item goes with it, by searching
 * Templates. The base list is empty, so every ID reads as free.
 */
namespace MiraLor.Controls.FileMenuWindow.FileNew
{
    public class PaidTemplates : IPaidTemplates
    {
        public bool IsPaid(string templateId, out TemplateData templateData)
        {
            templateData = Templates.FirstOrDefault(template => template.Id == templateId);
            return (templateData != default);
        }

        public IList<string> GetInAppsByTemplateIds(IEnumerable<string> ids)
        {
            // The output follows Templates order, not the order of ids, and any ID that matches
            // nothing is dropped.
            return Templates.Where(t => ids.Contains(t.Id)).Select(t => t.InApp).ToList();
        }

        public string GetInAppByTemplateId(string id)
        {
            return Templates.FirstOrDefault(t => t.Id == id)?.InApp;
        }

        public virtual IEnumerable<TemplateData> Templates { get; } = Enumerable.Empty<TemplateData>();
    }
}

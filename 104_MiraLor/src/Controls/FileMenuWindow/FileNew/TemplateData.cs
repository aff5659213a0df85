/*
 * Plain holder for a template ID, its in-app item and the feature name that TemplatesLoader checks
 * against owned add-ons; it checks no arguments.
 */
namespace MiraLor.Controls.FileMenuWindow.FileNew
{
    public class TemplateData
    {
        public TemplateData(string id, string inApp, string feature)
        {
            this.Id = id;
            this.InApp = inApp;
            this.Feature = feature;
        }

        public string Id { get; }
        public string InApp { get; }
        public string Feature { get; }
    }
}

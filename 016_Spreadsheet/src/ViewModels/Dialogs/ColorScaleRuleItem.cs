/*
 * Holds view-model data for listing color-scale rules: each category pairs display text with a
 * list of rules, and each rule keeps an integer value, display text and two icons resolved lazily
 * from resource keys.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Spreadsheet.ViewModels.Dialogs
{
    class ColorScaleCategoryItem
    {
        internal ColorScaleCategoryItem(string textId, List<ColorScaleRuleItem> rules)
        {
            DisplayText = textId;
            Rules = rules;
        }

        public string DisplayText { get; private set; }

        public List<ColorScaleRuleItem> Rules { get; private set; }
    }

    class ColorScaleRuleItem
    {
        private string smallIconId;
        private string largeIconId;

        private ImageSource smallIcon;
        private ImageSource largeIcon;

        internal ColorScaleRuleItem(int data, string textId, string smallIconId, string largeIconId)
        {
            Data = data;
            DisplayText = textId;
            this.smallIconId = smallIconId;
            this.largeIconId = largeIconId;
        }

        internal int Data { get; set; }
        public string DisplayText { get; set; }

        public ImageSource SmallIcon
        {
            get
            {
                // Looked up on first read and then cached; a missing key or a resource that is not
                // a DrawingImage leaves the field null, so the lookup repeats on later reads.
                if (smallIcon == null)
                {
                    smallIcon = Application.Current.Resources[smallIconId] as DrawingImage;
                }
                return smallIcon;
            }
        }

        public ImageSource LargeIcon
        {
            get
            {
                if (largeIcon == null)
                {
                    // Resolved from SheetsResources.XamlImages, not from the application resources
                    // used for the small icon.
                    largeIcon = SheetsResources.XamlImages[largeIconId] as DrawingImage;
                }

                return largeIcon;
            }
        }
    }
}

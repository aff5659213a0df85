using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace MiraLor
{
    public delegate void ExternalRestoreFocusEventHandler(object sender);

    /// <summary>
    /// The ribbon's font name box: lists the system's font families by name and, as a ribbon combo box, runs its Command
    /// with the chosen family. A name typed and confirmed with Enter is run as well; Enter and Escape then ask the
    /// document to take the focus back (ExternalRestoreFocusEvent).
    /// </summary>
    public class RadRibbonFontComboBox : RadRibbonComboBox
    {
        public RadRibbonFontComboBox()
        {
            IsEditable = true;
            ItemsSource = Fonts.SystemFontFamilies.OrderBy(font => font.Source).ToList();
            TextSearch.SetTextPath(this, nameof(FontFamily.Source));
        }

        public event ExternalRestoreFocusEventHandler ExternalRestoreFocusEvent;

        /// <summary>The chosen family's name, or the text typed when no listed family matches it.</summary>
        public string SelectedFontName
        {
            get => (SelectedItem as FontFamily)?.Source ?? Text;
            set
            {
                SelectedItem = Items.OfType<FontFamily>().FirstOrDefault(font => string.Equals(font.Source, value, System.StringComparison.OrdinalIgnoreCase));
                if (SelectedItem == null)
                {
                    Text = value;
                }
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Enter && SelectedItem == null && !string.IsNullOrWhiteSpace(Text) && Command?.CanExecute(Text) == true)
            {
                Command.Execute(Text);
            }

            if (e.Key == Key.Enter || e.Key == Key.Escape)
            {
                ExternalRestoreFocusEvent?.Invoke(this);
            }
        }
    }
}

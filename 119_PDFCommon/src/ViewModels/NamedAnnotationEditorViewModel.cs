/*
 * Editor for annotations drawn with a named icon. It fills Icons with every icon name the document
 * offers for the view's icon category, with each preview rendered by the document in the current
 * Color. It selects the entry matching the view's IconName, and picking another icon writes its
 * name back to the view. If the view's icon is not among those names, a hidden placeholder named
 * MissingIcon is added and selected, while the view keeps its original icon. A Color change
 * rebuilds the whole list so the previews match the new colour.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PDFCommon.Utils;
using OfficeSuite.Localization;

namespace PDFCommon.ViewModels
{
    public class NamedAnnotationEditorViewModel : MarkupEditorViewModel
    {
        public static readonly string IconPropertyName = "Icon";
        public static readonly string missingIconName = "MissingIcon";
        private const int iconSize = 20;
        private AnnotationIcon selectedIcon;

        private readonly PDF.Controls.Annotations.NamedAnnotationView view;

        private readonly PDF.Document document;

        protected string defaultIconName = string.Empty;

        public NamedAnnotationEditorViewModel(AnnotationEditorType type, PDF.Controls.Annotations.NamedAnnotationView view, PDF.Document document) : base(type, view)
        {
            this.view = view ?? throw new NullReferenceException("WTF Named annotation is null bro!!");
            this.document = document;
            Icons = new ObservableCollection<AnnotationIcon>();
            //after Icons get initialized, since the two play off each other
            InitIcons();
        }

        public AnnotationIcon SelectedIcon
        {
            get => selectedIcon;
            set
            {
                // Null is ignored, so a failed lookup in ResetProperties keeps the current
                // selection. Names compare without case, and the placeholder is never written to
                // the view.
                if (value != null)
                {
                    selectedIcon = value;
                    if (!view.IconName.Equals(selectedIcon?.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        if (!selectedIcon?.Name.Equals(missingIconName) == true)
                        {
                            view.IconName = selectedIcon.Name;
                        }
                    }
                    OnPropertyChanged(nameof(SelectedIcon));
                }
            }
        }

        public ObservableCollection<AnnotationIcon> Icons { get; }

        public override void StoreDefaultProperties()
        {
            base.StoreDefaultProperties();
            StoreDefaultProperty(EditorType, IconPropertyName, view.IconName);
        }

        public override void ResetProperties()
        {
            base.ResetProperties();
            string iconName = GetDefultPropery(EditorType, IconPropertyName, defaultIconName);
            // Picks the icon whose name matches the stored default, ignoring case, and uses
            // defaultIconName when no default was stored.
            SelectedIcon = Icons.Where(i => i.Name.Equals(iconName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        protected override void OnPropertyChanged(string name)
        {
            base.OnPropertyChanged(name);
            if (name.Equals(nameof(Color)))
            {
                Icons.Clear();
                // Cleared through the field because the SelectedIcon setter ignores null;
                // InitIcons then re-selects the icon matching the view, or adds the placeholder.
                selectedIcon = null;
                InitIcons();
            }
        }

        private BitmapSource GetIcon(string category, string name, Color color, int maxWidth, int maxHeight)
        {
            var bmp = document.GetAnnotationIcon(category, name, new PDF.Rgb(color.R, color.G, color.B), maxWidth, maxHeight);
            // A zero pixel pointer means the document produced no bitmap, and the icon entry is
            // left without an image.
            if (bmp.Pixels != IntPtr.Zero)
            {
                int dpi = PDF.Controls.DisplayUtils.Dpi;
                // Wraps the pixel buffer as 32-bit BGRA at the display DPI: for a 20 by 20 icon
                // the stride is 80 bytes and the buffer 1600 bytes.
                return BitmapSource.Create(bmp.Width, bmp.Height, dpi, dpi, PixelFormats.Bgra32, null, bmp.Pixels, bmp.Height * bmp.Width * 4, bmp.Width * 4);
            }

            return null;
        }

        private void InitIcons()
        {
            foreach (var name in document.GetAnnotationIconNames(view.IconCategory))
            {
                var icon = new AnnotationIcon()
                {
                    Name = name,
                    DisplayName = LocalizersRegistry.Localize($"Icon_{name}"),
                    Icon = GetIcon(view.IconCategory, name, Color, iconSize, iconSize),
                    Group = LocalizersRegistry.Localize("IconGroup"),
                    IsVisible = true
                };

                Icons.Add(icon);

                // Matching ignores case. Selecting through the setter leaves the view alone
                // because the names already agree.
                if (name.Equals(view.IconName, StringComparison.OrdinalIgnoreCase))
                {
                    SelectedIcon = icon;
                }
            }

            if (SelectedIcon == null)
            {
                AddMissingIcon();
            }
        }

        private void AddMissingIcon()
        {
            var missingIcon = new AnnotationIcon()
            {
                Name = missingIconName,
                DisplayName = LocalizersRegistry.Localize($"Icon_{missingIconName}"),
                Icon = MiraLor.DpiAwareImageTools.LoadImage("InsertPicture", "png"),
                Group = LocalizersRegistry.Localize("IconGroup"),
                IsVisible = false
            };
            Icons.Add(missingIcon);
            SelectedIcon = missingIcon;
        }
    }
}

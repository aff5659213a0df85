/*
 * Describes one template entry in the New file list: its title, path, preview image and language,
 * plus an IsOwned flag whose changes are announced to bindings.
 */
using Prism.Mvvm;
using System.IO;
using System.Linq;
using System.Windows.Media;

namespace MiraLor
{
    public class FileMenuNewFileItemTemplates : BindableBase
    {
        /// <summary>
        /// This shorter form always marks the template as owned.
        /// </summary>
        public FileMenuNewFileItemTemplates(string title, string fullPath, ImageSource image, string language)
            : this(title, fullPath, image, true, language)
        {
            IsOwned = true;
        }

        public FileMenuNewFileItemTemplates(string title, string fullPath, ImageSource image, bool isOwned, string language)
        {
            Title = title;
            FullPath = fullPath;
            Image = image;
            IsOwned = isOwned;
            Language = language;
        }

        public virtual bool IsBlankDocument => false;

        public virtual bool IsExternalTemplate => false;

        public string Title { get; }

        public string FullPath { get; }

        public ImageSource Image { get; }

        /// <summary>
        /// A null Image makes both sides null, so the comparison is false and the template counts
        /// as portrait.
        /// </summary>
        public bool IsLandscape => Image?.Width > Image?.Height;

        public string FileNameWithoutExtension => Path.GetFileNameWithoutExtension(FullPath);

        public virtual string AutomationId
        {
            get
            {
                var fileName = FileNameWithoutExtension;
                // Keeps only letters and digits, so "Sales Report-2" becomes "SalesReport2"; a
                // null path gives an empty string.
                return fileName == null ? string.Empty : new string(fileName.Where(char.IsLetterOrDigit).ToArray());
            }
        }

        public bool IsOwned
        {
            get { return isOwned; }
            set { SetProperty(ref isOwned, value); }
        }

        public string Language { get; }

        private bool isOwned;
    }
}

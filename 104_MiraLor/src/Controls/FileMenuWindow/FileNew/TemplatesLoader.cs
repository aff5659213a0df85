/*
 * Builds the new-file template list for a language. It enumerates packaged template files, keeps
 * those whose extension can be opened, and wraps each one with a title and a preview image taken
 * from TemplateMetadataProvider. IPaidTemplates marks paid templates by file name, and each paid
 * template is checked against the owned add-ons. Unowned paid templates are listed with a false
 * flag or dropped, depending on offerPaidTemplates. The file scan runs on the thread pool, and the
 * rest resumes on the caller's context.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Windows.Storage;
using MiraLor.AppMode;
using QuareFen.Windows.Packages;
using QuareFen.Wpf.ResourceResolution;
using MiraLor.ViewModels;
using MiraLor.FileOpening;

namespace MiraLor.Controls.FileMenuWindow.FileNew
{
    public class TemplatesLoader : ITemplatesLoader
    {
        private readonly string templatesBasePath;
        private readonly IPaidTemplates paidTemplates;
        private readonly IApplicationMode applicationMode;
        private readonly HashSet<string> fileOpenExtensions;
        private readonly TemplateMetadataProvider templateMetadataProvider;
        /// <summary>
        /// When false, paid templates whose feature is not owned are left out of the result instead
        /// of being listed.
        /// </summary>
        private readonly bool offerPaidTemplates;

        public TemplatesLoader(string templatesBasePath, bool offerPaidTemplates, SupportedExtensions supportedExtensions, 
            IPaidTemplates paidTemplates, IApplicationMode applicationMode)
        {
            this.templatesBasePath = templatesBasePath;
            this.offerPaidTemplates = offerPaidTemplates;
            this.paidTemplates = paidTemplates;
            this.applicationMode = applicationMode;
            // The set uses the default case-sensitive string comparer, so a file ending in .DOCX
            // matches only if that exact spelling is in the list; .txt and .rtf never yield
            // templates.
            this.fileOpenExtensions = supportedExtensions.FileOpenExtensions
                .Except([".txt", ".rtf"]).ToHashSet();
            this.templateMetadataProvider = new TemplateMetadataProvider();
        }

        public async Task<IEnumerable<FileMenuNewFileItemTemplates>> LoadTemplates(string language, CancellationToken cancellationToken)
        {
            // With no usable extension, no file could pass the filter, so the directory scan is
            // skipped entirely.
            if (!fileOpenExtensions.Any())
            {
                return new List<FileMenuNewFileItemTemplates>();
            }
            // Owned add-ons are read once, so every template in this call is judged against the
            // same snapshot.
            List<string> ownedAddons = applicationMode.OwnedAddOns.ToList();
            var newFileTemplates = new List<FileMenuNewFileItemTemplates>();

            PackageResourceReader reader = new PackageResourceReader();

            foreach (var fHelp in await Task.Run(() => GetTemplatesFiles(language)))
            {
                // Cancellation is checked only between files; the awaited storage lookup is not
                // given the token.
                cancellationToken.ThrowIfCancellationRequested();
                string extension = Path.GetExtension(fHelp);

                if (fileOpenExtensions.Contains(extension))
                {
                    StorageFile storageFile = await reader.GetStoragFile(fHelp, language);

                    FileMenuNewFileItemTemplates newFileItemTemplate = null;
                    string templateTitle = this.GetTemplateTitle(storageFile);
                    ImageSource templateImageSource = ImageFor(storageFile.Path);

                    string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(storageFile.Path);
                    // Paid status is keyed on the bare file name, so a template at .../Resume.docx
                    // is looked up as ID Resume.
                    if (paidTemplates.IsPaid(fileNameWithoutExtension, out TemplateData templateData))
                    {
                        if (ownedAddons.Contains(templateData.Feature))
                        {
                            newFileItemTemplate = new FileMenuNewFileItemTemplates(templateTitle,
                                                                    storageFile.Path,
                                                                    templateImageSource,
                                                                    true,
                                                                    language);
                        }
                        else
                        {
                            newFileItemTemplate = new FileMenuNewFileItemTemplates(templateTitle,
                                                                    storageFile.Path,
                                                                    templateImageSource,
                                                                    false,
                                                                    language);
                            // The entry is built before this check, so with offerPaidTemplates
                            // false it is discarded and never added.
                            if (!offerPaidTemplates)
                                continue;
                        }
                    }
                    else
                    {
                        // Free templates use the four-argument constructor, which takes no
                        // ownership flag.
                        newFileItemTemplate = new FileMenuNewFileItemTemplates(templateTitle,
                                                                storageFile.Path,
                                                                templateImageSource,
                                                                language);
                    }

                    newFileTemplates.Add(newFileItemTemplate);
                }
            }
            return newFileTemplates;
        }

        private string GetTemplateTitle(StorageFile storageFile)
        {
            // Falls back to the file name without extension when the metadata has no entry for
            // this path.
            if (this.templateMetadataProvider.TryGetTemplateDescription(storageFile.Path, out TemplateInfo templateInfo))
            {
                return templateInfo.Title;
            }

            return Path.GetFileNameWithoutExtension(storageFile.Path);
        }

        /// <summary>
        /// Collects every file under each language-specific directory, recursively and in directory
        /// order; a name that appears in two directories yields two entries.
        /// </summary>
        private IList<string> GetTemplatesFiles(string language)
        {
            IList<string> directories = PackageResources.GetLanguageSpecificDirectories(templatesBasePath, language);
            List<string> allFiles = new List<string>();
            foreach (var directory in directories)
                foreach (var file in PackageResources.EnumerateFiles(directory, "*.*", SearchOption.AllDirectories))
                {
                    allFiles.Add(file);
                }
            return allFiles;
        }

        private ImageSource ImageFor(string file)
        {
            // Uses the first PNG the metadata lists for the template; otherwise it uses the
            // generic blank-document image.
            if (templateMetadataProvider.TryGetTemplatePngFiles(file, out IEnumerable<string> templateImageFiles))
            {
                return ApplicationEx.GetImageSourceOnDemand(templateImageFiles.First());
            }
            
            return DpiAwareImageTools.LoadImage("NewBlankDocument", "png");
        }
    }
}

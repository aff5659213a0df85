/*
 * Supplies file icons for the UI: the shell's associated icon when the file exists, otherwise a
 * shared default loaded from the application's resources. Every image this class returns is
 * frozen, so it can be used from threads other than the one that created it. The default is built
 * on the first request and cached after that.
 */
using QuareFen.Core.Contracts.Interfaces;

using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Synchronizer.FileSystem;

using Application = System.Windows.Application;
namespace SynchronizerApp.Media
{
    public class IconLoader : IIconLoader
    {
        private readonly IFileSystemFacade fileSystem;
        private readonly FileAssociatedIconExtractor systemIconLoader;
        private readonly ApplicationIconLoader appIconLoader;
        private readonly ILogger logger;
        /// <summary>
        /// Cached default icon; it stays null after a failed load, so each GetDefault call retries
        /// until one succeeds.
        /// </summary>
        private BitmapSource defaultIcon;

        public IconLoader(IFileSystemFacade fileSystem, ILogger logger)
        {
            this.fileSystem = fileSystem;
            this.logger = logger;
            systemIconLoader = new FileAssociatedIconExtractor();
            appIconLoader = new ApplicationIconLoader();
        }

        public ImageSource LoadOrDefault(string path)
        {
            ImageSource icon;
            if (fileSystem.FileExists(path))
            {
                try
                {
                    // A null from the extractor makes Freeze throw, which lands in the catch, so a
                    // file without a shell icon also gets the default.
                    icon = systemIconLoader.Extract(path);
                    icon.Freeze();
                }
                catch
                {
                    icon = GetDefault();
                }
            }
            else
            {
                icon = GetDefault();
            }

            return icon;
        }

        /// <summary>
        /// Unlike LoadOrDefault, this checks neither that the file exists nor for errors;
        /// exceptions from extracting or freezing reach the caller.
        /// </summary>
        public ImageSource Load(string path)
        {
            var icon = systemIconLoader.Extract(path);

            icon.Freeze();
            return icon;
        }

        public ImageSource GetDefault()
        {
            if (defaultIcon is null)
            {
                try
                {
                    using (var iconFile = appIconLoader.Load("unknown_file.ico"))
                    {
                        // The Icon is disposed when the using block ends, after the bitmap has
                        // been built from its handle and frozen.
                        defaultIcon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(iconFile.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        defaultIcon.Freeze();
                    }
                }
                catch (Exception e)
                {
                    // On failure the error is logged, and the null cached value is returned to the
                    // caller.
                    logger.LogError("Default icon loading failed", e);
                }
            }

            return defaultIcon;
        }
    }
}

/*
 * View model for the picture and texture fill of the shapes selected in an IShapeEditor. A new
 * picture can come from a file picker, the clipboard (through a temp file), an online gallery or
 * the bundled texture folder. Each source ends in InsertPictureInSelectedShape, which reads the
 * file's bytes and passes them to the editor with a MIME type and fill type, then raises change
 * notifications. Opacity, crop offsets and tile settings are read and written through the base
 * class wrappers GetShapeFillProperty and SetShapeFillProperty. After a picture or tiling change,
 * OnPictureChanged refreshes only the bindings that belong to the current fill type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DocumentLibrary;
using QuareFen.Logging;
using QuareFen.Wpf.Utils;
using MiraLor.FileSystemIO;
using MiraLor.Utils;
using OnlineImageSearch;
using File = System.IO.File;
using Path = System.IO.Path;

namespace MiraLor.Controls
{
    public class PictureFillViewModel<T> : BaseShapePropertiesViewModel<T> where T : IShapeEditor
    {
        /// <summary>
        /// Tag for the release log entries written by the clipboard insert path.
        /// </summary>
        private const string TAG = "ShapeFillPropertiesViewModel";

        /// <summary>
        /// fileSystem supplies temp file names for clipboard pastes and is also passed to the
        /// online gallery.
        /// </summary>
        public PictureFillViewModel(IShapeGenericEdit<T> implementer, IFileSystem fileSystem) : base(implementer)
        {
            this.fileSystem = fileSystem;
        }

        /// <summary>
        /// These fill types are passed to GetShapeFillProperty when reading opacity, which applies
        /// to both plain pictures and tiled textures.
        /// </summary>
        public static readonly FillType[] PICTURE_TYPES = new[]
        {
            FillType.FILL_PICTURE,
            FillType.FILL_TEXTURE
        };

        /// <summary>
        /// Writes the clipboard image to a new temp file, inserts it as a FILL_PICTURE fill, and
        /// deletes the file in finally whether or not the insert worked. Errors in either step are
        /// logged with their stack trace and not rethrown.
        /// </summary>
        private void InsertClipboardPicture()
        {
            var tempFile = fileSystem.GetTempFileName();

            try
            {
                // If the returned MIME is null, InsertPictureInSelectedShape logs it and inserts
                // nothing.
                var mime = ClipboardPictureUtils.DumpClipboardPictureToFile(tempFile, null);
                InsertPictureInSelectedShape(tempFile, mime, FillType.FILL_PICTURE);
            }
            catch (Exception e)
            {
                Log.WriteRelease(TAG, $"Could not insert clipboard image. Exception: {e.StackTrace}");
            }
            finally
            {
                try
                {
                    // Deleting here is fine after a successful insert, because File.ReadAllBytes
                    // has already copied the picture into memory before the editor call.
                    File.Delete(tempFile);
                }
                catch (Exception e)
                {
                    Log.WriteRelease(TAG, $"Could not delete temp image file. Exception: {e.StackTrace}");
                }
            }
        }

        /// <summary>
        /// MIME types handed to the online gallery as the accepted result formats.
        /// </summary>
        public static readonly string[] ACCEPTED_IMAGE_MIMES = new[]
        {
            "image/x-emf",      // Windows Enhanced Metafile
            "image/x-wmf",      // Windows Metafile
            "image/jpeg",       // JPEG Image
            "image/png",        // Portable Network Graphics
            "image/gif",        // Graphics Interchange Format
            "image/tiff",       // Tagged Image File Format
            "image/bmp",        // Bitmap file
            "image/svg+xml"     // Scalable Vector Graphics (XML)
        };

        /// <summary>
        /// Both flags read false when IShapeEditor is null.
        /// </summary>
        public bool HasSameTileOptions => IShapeEditor?.selectionHasSameTileOptions() ?? false;
        public bool HasSamePictureOffsets => IShapeEditor?.selectionHasSamePictureFillOffsets() ?? false;

        /// <summary>
        /// Each read of this property builds a new DelegateCommand whose can-execute always returns
        /// true.
        /// </summary>
        public ICommand PictureChangeFileCmd => new DelegateCommand(_ => PictureChangeFile(), _ => true);

        /// <summary>
        /// Runs the picker inside SetShapeFillProperty with commit set to true. An empty path or
        /// empty MIME from the picker inserts nothing.
        /// </summary>
        public void PictureChangeFile()
        {
            SetShapeFillProperty(() =>
            {
                var (path, mime) = UIUtils.InsertPicture();

                if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(mime))
                    InsertPictureInSelectedShape(path, mime, FillType.FILL_PICTURE);
            }, true);
        }

        public ICommand PicturePasteFromClipboardCmd => new DelegateCommand(_ => PicturePasteFromClipboard(), _ => true);

        public void PicturePasteFromClipboard()
        {
            SetShapeFillProperty(InsertClipboardPicture, true);
        }

        public ICommand PictureOnlinePictureCmd => new DelegateCommand(_ => PictureOnlinePicture(), _ => true);

        /// <summary>
        /// Opens the gallery limited to ACCEPTED_IMAGE_MIMES. Only a result set of exactly one
        /// image is inserted, so zero or several results change nothing. The using block disposes
        /// the result collection when it ends.
        /// </summary>
        public void PictureOnlinePicture()
        {
            SetShapeFillProperty(() =>
            {
                using (var imgResults = OnlineGallery.ShowGallery(ACCEPTED_IMAGE_MIMES, fileSystem))
                {
                    if (imgResults.Count == 1)
                    {
                        var result = imgResults.Single();
                        InsertPictureInSelectedShape(result.Path, result.MIME, FillType.FILL_PICTURE);
                    }
                }
            }, true);
        }

        readonly IFileSystem fileSystem;

        /// <summary>
        /// These are the textures that the app must show when opening the gallery.
        /// </summary>
        private static readonly string TEXTURES_BASE_DIR = Path.Combine(
            Path.GetDirectoryName(ApplicationUtils.GetExePath()) ?? string.Empty, @"Resources\Textures");
        /// <summary>
        /// Thumbs holds the small images listed in the gallery and Images holds the full textures.
        /// A texture is matched across the two folders by identical file name.
        /// </summary>
        private static readonly string TEXTURES_THUMBS_DIR = Path.Combine(TEXTURES_BASE_DIR, "Thumbs");
        private static readonly string TEXTURES_IMAGES_DIR = Path.Combine(TEXTURES_BASE_DIR, "Images");
        /// <summary>
        /// Stays null until Textures is first read.
        /// </summary>
        public System.Collections.Generic.IEnumerable<MSPresetTexture> CachedTextures;

        /// <summary>
        /// Directory.GetFiles runs once and the result is cached, but the Select calls are
        /// deferred. Each enumeration of the cached sequence therefore builds new MSPresetTexture
        /// objects and BitmapImages. Example: a thumbnail file named canvas.jpg yields Preset
        /// canvas.jpg.
        /// </summary>
        public IEnumerable<MSPresetTexture> Textures
        {
            get
            {
                return CachedTextures ?? (CachedTextures = Directory.GetFiles(TEXTURES_THUMBS_DIR)
                    .Select(Path.GetFileName)
                    .Select(MSPresetTextureFromTexture));
            }
        }

        /// <summary>
        /// Preset keeps only the file name so SelectedMSTexture can rebuild the path under the
        /// Images folder. The thumbnail is loaded from an absolute file URI.
        /// </summary>
        private static MSPresetTexture MSPresetTextureFromTexture(string preset)
        {
            return new MSPresetTexture
            {
                Preset = preset,
                Image = new BitmapImage(new Uri(Path.GetFullPath(Path.Combine(TEXTURES_THUMBS_DIR, preset))))
            };
        }

        /// <summary>
        /// Write-only. A non-null selection becomes the full-size texture path and is passed to
        /// Texture. Null, which arrives when the view clears the list, is ignored.
        /// </summary>
        public MSPresetTexture SelectedMSTexture
        {
            set
            {
                if (value != null)
                    Texture = Path.Combine(TEXTURES_IMAGES_DIR, value.Preset);
            }
        }

        /// <summary>
        /// Write-only. Infers the MIME type from the file and inserts the file as a FILL_TEXTURE
        /// fill inside a committing SetShapeFillProperty call. A null MIME is logged and skipped
        /// downstream.
        /// </summary>
        public string Texture
        {
            set
            {
                SetShapeFillProperty(() =>
                {
                    var mime = ClipboardPictureUtils.GetMimeForFile(value);
                    InsertPictureInSelectedShape(value, mime, FillType.FILL_TEXTURE);
                }, true);
            }
        }

        /// <summary>
        /// Reads null when the selected shapes differ in picture opacity, so the bound control can
        /// show a blank value.
        /// </summary>
        public decimal? FillPictureOpacity
        {
            get
            {
                if (!IShapeEditor.selectionHasSamePictureOpacity()) return null;

                //note that the documentation from MS (office 15.0.4210.1000) says:
                // - this property also applies on FILL_TEXTURE
                // - the type will be FILL_PICTURE or FILL_TEXTURE, NOT FILL_PROPERTIES_TYPE
                // - meaning even if the selection has several fill types, each pictures make this is common with just FILL_PICTURE and FILL_TEXTURE 
                return GetShapeFillProperty(() => (decimal?)IShapeEditor.getPictureFillOpacity(), PICTURE_TYPES);
            }
            set
            {
                // A null value is written as 100. The decimal is converted to uint, which drops
                // any fraction, so 37.9 becomes 37. This setter passes commit false, unlike the
                // picture inserts.
                SetShapeFillProperty(() => IShapeEditor.setPictureFillOpacity((uint)(value ?? 100)), false);
            }
        }

        /// <summary>
        /// Tiling is derived from the fill type: it is true exactly when the fill is FILL_TEXTURE.
        /// Setting it switches tiling in the editor, then refreshes FillType and the offset or tile
        /// bindings that match the new type.
        /// </summary>
        public bool FillPictureTile
        {
            get => FillType == FillType.FILL_TEXTURE;
            set
            {
                SetShapeFillProperty(() =>
                {
                    IShapeEditor.setTiled(value);
                    NotifyPropertyChanged(nameof(FillType));
                    OnPictureChanged();
                }, true);
            }
        }

        /// <summary>
        /// The four crop offsets share one get/set pair, keyed by FillPictureOffset.
        /// </summary>
        public decimal FillPictureOffsetLeft
        {
            get => GetShapePictureOffset(FillPictureOffset.LEFT);
            set => SetShapePictureOffset(FillPictureOffset.LEFT, value);
        }

        public decimal FillPictureOffsetRight
        {
            get => GetShapePictureOffset(FillPictureOffset.RIGHT);
            set => SetShapePictureOffset(FillPictureOffset.RIGHT, value);
        }

        public decimal FillPictureOffsetTop
        {
            get => GetShapePictureOffset(FillPictureOffset.TOP);
            set => SetShapePictureOffset(FillPictureOffset.TOP, value);
        }

        public decimal FillPictureOffsetBottom
        {
            get => GetShapePictureOffset(FillPictureOffset.BOTTOM);
            set => SetShapePictureOffset(FillPictureOffset.BOTTOM, value);
        }

        /// <summary>
        /// Reads through GetShapeFillProperty limited to FILL_PICTURE.
        /// </summary>
        private decimal GetShapePictureOffset(FillPictureOffset offsetType)
        {
            return GetShapePictureProperty(() => IShapeEditor.getPictureFillOffset(offsetType));
        }

        private void SetShapePictureOffset(FillPictureOffset offsetType, decimal offset)
        {
            // The decimal offset is truncated toward zero to an int, so 12.7 becomes 12 and -3.9
            // becomes -3. It is written with commit false.
            SetShapePictureProperty(() => IShapeEditor.setPictureFillOffset(offsetType, unchecked((int)offset)), false);
        }

        /// <summary>
        /// Tile offsets are converted between decimal and float without any scaling.
        /// </summary>
        public decimal FillTextureOffsetX
        {
            get => GetShapeTextureProperty(() => (decimal)IShapeEditor.getTileOffsetX());
            set => SetShapeTextureProperty(() => IShapeEditor.setTileOffsetX((float)value));
        }

        public decimal FillTextureOffsetY
        {
            get => GetShapeTextureProperty(() => (decimal)IShapeEditor.getTileOffsetY());
            set => SetShapeTextureProperty(() => IShapeEditor.setTileOffsetY((float)value));
        }

        /// <summary>
        /// The editor stores scale as a factor and the panel shows a percentage. A stored 0.5 reads
        /// as 50, and entering 150 writes 1.5.
        /// </summary>
        public decimal FillTextureScaleX
        {
            get => GetShapeTextureProperty(() => (decimal)IShapeEditor.getTileScaleX() * 100);
            set => SetShapeTextureProperty(() => IShapeEditor.setTileScaleX((float)value / 100));
        }

        public decimal FillTextureScaleY
        {
            get => GetShapeTextureProperty(() => (decimal)IShapeEditor.getTileScaleY() * 100);
            set => SetShapeTextureProperty(() => IShapeEditor.setTileScaleY((float)value / 100));
        }

        /// <summary>
        /// Alignment and flip mode commit on write, while offsets and scales use the default of
        /// false.
        /// </summary>
        public RectAlignment TextureAlignment
        {
            get => GetShapeTextureProperty(() => IShapeEditor.getTileRectAlignment());
            set => SetShapeTextureProperty(() => IShapeEditor.setTileRectAlignment(value), true);
        }

        public TileFlipMode TextureFlipMode
        {
            get => GetShapeTextureProperty(() => IShapeEditor.getTileFlipMode());
            set => SetShapeTextureProperty(() => IShapeEditor.setTileFlipMode(value), true);
        }

        /// <summary>
        /// Common end point for every picture source. The whole file is read into memory and passed
        /// with its byte count, MIME type and fill type to setPictureFill. FillPictureTile,
        /// FillType and the dependent bindings are then refreshed. The file must exist and be
        /// readable when this runs.
        /// </summary>
        private void InsertPictureInSelectedShape(string path, string mime, FillType fillType)
        {
            if (mime != null) //the mime can be null only if this is not an image or it is of an unknown type
            {
                var data = File.ReadAllBytes(path);
                var dataLen = (uint)data.Length;
                IShapeEditor.setPictureFill(data, dataLen, mime, fillType);
                NotifyPropertyChanged(nameof(FillPictureTile));
                NotifyPropertyChanged(nameof(FillType));
                OnPictureChanged();
            }
            else
            {
                Log.WriteError(nameof(InsertPictureInSelectedShape), $"No mime provided for {path}. Picture not added.");            
            }
        }

        /// <summary>
        /// Raises the two shared flags first, then only the property group for the current
        /// FillType. For any other fill type, just the two flags are raised.
        /// </summary>
        private void OnPictureChanged()
        {
            NotifyPropertyChanged(nameof(HasSameTileOptions));
            NotifyPropertyChanged(nameof(HasSamePictureOffsets));
            if (FillType == FillType.FILL_PICTURE)
            {
                NotifyPropertyChanged(nameof(FillPictureOffsetLeft));
                NotifyPropertyChanged(nameof(FillPictureOffsetRight));
                NotifyPropertyChanged(nameof(FillPictureOffsetTop));
                NotifyPropertyChanged(nameof(FillPictureOffsetBottom));
            }
            else if (FillType == FillType.FILL_TEXTURE)
            {
                NotifyPropertyChanged(nameof(FillTextureOffsetX));
                NotifyPropertyChanged(nameof(FillTextureOffsetY));
                NotifyPropertyChanged(nameof(FillTextureScaleX));
                NotifyPropertyChanged(nameof(FillTextureScaleY));
                NotifyPropertyChanged(nameof(TextureAlignment));
                NotifyPropertyChanged(nameof(TextureFlipMode));
            }
        }

        /// <summary>
        /// Passing FILL_PICTURE limits the picture offsets to that fill type.
        /// </summary>
        private R GetShapePictureProperty<R>(Func<R> getter)
        {
            return GetShapeFillProperty(getter, FillType.FILL_PICTURE);
        }

        private void SetShapePictureProperty(Action setter, bool commit)
        {
            SetShapeFillProperty(setter, commit);
        }

        /// <summary>
        /// Texture getters pass no fill type list to GetShapeFillProperty, unlike the picture
        /// offsets.
        /// </summary>
        private R GetShapeTextureProperty<R>(Func<R> getter)
        {
            return GetShapeFillProperty(getter);
        }

        /// <summary>
        /// commit defaults to false, so only callers that pass true, such as alignment and flip
        /// mode, commit.
        /// </summary>
        private void SetShapeTextureProperty(Action setter, bool commit = false)
        {
            SetShapeFillProperty(setter, commit);
        }
    }
}

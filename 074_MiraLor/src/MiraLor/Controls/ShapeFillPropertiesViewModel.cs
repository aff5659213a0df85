/*
 * Two view models bind shape fill settings, one for picture and texture fills and one for solid
 * fills. Most reads and writes go through the base class's GetShapeFillProperty and
 * SetShapeFillProperty, together with the fill types the property applies to. Pictures come from a
 * file dialog, from the clipboard through a temporary file, from an online gallery, or from a
 * texture folder beside the executable. Every one of these routes ends in
 * InsertPictureInSelectedShape, which hands the file bytes to the shape editor and raises change
 * notices. Setters pass a commit flag: true for discrete choices, and false for numeric values
 * such as offsets, scales and opacity.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DocumentLibrary;
using QuareFen.Logging;
using OnlineImageSearch;

namespace MiraLor.Controls {
    class PictureFillViewModel : BaseShapeFillPropertiesViewModel {
        private const string TAG = "ShapeFillPropertiesViewModel";

        /// <summary>
        /// Picture and texture fills both count here, so the insert commands, opacity and tiling
        /// are given both types rather than one.
        /// </summary>
        public static readonly DocumentLibrary.FillType[] PICTURE_TYPES = new DocumentLibrary.FillType[]
            { DocumentLibrary.FillType.FILL_PICTURE, DocumentLibrary.FillType.FILL_TEXTURE };

        /// <summary>
        /// Appends "*ext;" for each extension to the prefix, giving "Image
        /// Files|*.emf;*.wmf;...;*.bmp;" with a trailing semicolon.
        /// </summary>
        private static readonly string INSERT_PICTURE_DIALOG_FILTER = new string[] {
            ".emf", ".wmf", ".jpg", ".jpeg", ".png", ".gif", ".tif", ".tiff", ".bmp"
        }.Aggregate("Image Files|", (result, ext) => result += "*" + ext + ";");

        /// <summary>
        /// MIME types handed to the online gallery when it is shown.
        /// </summary>
        public static readonly string[] ACCEPTED_IMAGE_MIMES = new string[] {
            "image/x-emf", "image/x-wmf", "image/jpeg", "image/png", "image/gif", "image/tiff", "image/bmp"
        };

        /// <summary>
        /// Texture folders sit under Resources\Textures next to the executable. A thumbnail in
        /// Thumbs and its full image in Images share one file name.
        /// </summary>
        private static readonly string TEXTURES_BASE_DIR = Path.Combine(Path.GetDirectoryName(MiraLor.Utils.ApplicationUtils.GetExePath()), "Resources\\Textures");
        private static readonly string TEXTURES_THUMBS_DIR = Path.Combine(TEXTURES_BASE_DIR, "Thumbs");
        private static readonly string TEXTURES_IMAGES_DIR = Path.Combine(TEXTURES_BASE_DIR, "Images");

        /// <summary>
        /// Textures fills this on its first read and reuses it afterwards, so the folder is listed
        /// only once. Setting it to null makes the next read list the folder again.
        /// </summary>
        public IEnumerable<MSPresetTexture> CachedTextures = null;

        public PictureFillViewModel(MiraLor.Controls.IShapeEdit implementer) : base(implementer) { }

        /* PICTURE SETTINGS */

        /* Insert Picture From File */

        public ICommand PictureChangeFileCmd
            => new DelegateCommand(arg => PictureChangeFile(), arg => true);
        /// <summary>
        /// Runs inside SetShapeFillProperty with commit true and both picture types.
        /// </summary>
        public void PictureChangeFile() => SetShapeFillProperty(() =>
            {
                var openFileDialog = new OpenFileDialog { Filter = INSERT_PICTURE_DIALOG_FILTER };

                // ShowDialog returns bool?, so comparing with true treats both false and null as
                // no selection, and the fill is left untouched.
                if (openFileDialog.ShowDialog() == true)
                {
                    String path = openFileDialog.FileName;
                    // If this returns null, InsertPictureInSelectedShape logs the path and inserts
                    // nothing.
                    String mime = ClipboardPictureUtils.GetMimeForFile(path);

                    InsertPictureInSelectedShape(path, mime, DocumentLibrary.FillType.FILL_PICTURE);
                }
            }, true, PICTURE_TYPES);

        /* Insert Picture From Clipboard */

        public ICommand PicturePasteFromClipboardCmd
            => new DelegateCommand(arg => PicturePasteFromClipboard(), arg => true);
        public void PicturePasteFromClipboard() => SetShapeFillProperty(() =>
            {
                // GetTempFileName creates an empty file on disk, so the finally block deletes it
                // whether the dump and insert succeed or fail.
                String path = Path.GetTempFileName();

                try
                {
                    // The clipboard image is written to the temp file and its MIME is returned.
                    // The insert reads the bytes into memory before the file is deleted below.
                    String mime = ClipboardPictureUtils.DumpClipboardPictureToFile(path, null);

                    InsertPictureInSelectedShape(path, mime, DocumentLibrary.FillType.FILL_PICTURE);
                }
                catch (Exception ex)
                {
                    // The exception is logged with its stack trace and not rethrown, so it does
                    // not leave this lambda.
                    Log.WriteRelease(TAG, "Could not insert clipboard image. Exception: {0}",
                        ex.StackTrace);
                }
                finally
                {
                    // A nested try keeps a failed delete from escaping the finally block; the
                    // failure is only logged.
                    try
                    {
                        File.Delete(path);
                    }
                    catch (Exception ex)
                    {
                        Log.WriteRelease(TAG, "Could not delete temp image file. Exception: {0}",
                            ex.StackTrace);
                    }
                }
            }, true, PICTURE_TYPES);

        /* Insert Picture Online */

        public ICommand PictureOnlinePictureCmd
            => new DelegateCommand(arg => PictureOnlinePicture(), arg => true);
        public void PictureOnlinePicture() => SetShapeFillProperty(() =>
            {
                // The using block disposes the gallery results after InsertPictureInSelectedShape
                // has read the chosen picture's bytes.
                using (var imageResults = OnlineGallery.ShowGallery(ACCEPTED_IMAGE_MIMES, true))
                {
                    // Only a single result is inserted. Zero or several results leave the fill
                    // unchanged.
                    if (imageResults.Count == 1)
                    {
                        var imageResult = imageResults.Single();

                        InsertPictureInSelectedShape(
                            imageResult.Path,
                            imageResult.MIME,
                            DocumentLibrary.FillType.FILL_PICTURE);
                    }
                }
            }, true, PICTURE_TYPES);

        /* Textures */

        public IEnumerable<MSPresetTexture> Textures => 
            this.CachedTextures ?? (this.CachedTextures = Directory
                .GetFiles(TEXTURES_THUMBS_DIR)
                .Select(Path.GetFileName)
                .Select(MSPresetTextureFromTexture));

        /// <summary>
        /// Maps a thumbnail file name to a preset whose image loads from the Thumbs folder by
        /// absolute URI. Textures keeps a deferred Select, so this runs again and builds a new
        /// BitmapImage on every enumeration, even though the folder is listed only once.
        /// </summary>
        private static MSPresetTexture MSPresetTextureFromTexture(String preset) => new MSPresetTexture
        {
            Preset = preset,

            Image = new BitmapImage(new Uri(Path.GetFullPath(Path.Combine(TEXTURES_THUMBS_DIR, preset))))
        };

        /// <summary>
        /// Write-only. A chosen thumbnail is applied by taking the same file name under Images:
        /// preset "a.jpg" becomes &lt;exe dir&gt;\Resources\Textures\Images\a.jpg, which is passed
        /// to the Texture setter. A null selection is ignored.
        /// </summary>
        public MSPresetTexture SelectedMSTexture
        {
            set
            {
                if (value != null)
                {
                    this.Texture = Path.Combine(TEXTURES_IMAGES_DIR, value.Preset);
                }
            }
        }

        /// <summary>
        /// Write-only. Takes a full image path, looks up its MIME and inserts the image as a
        /// texture fill in one committed change.
        /// </summary>
        public string Texture
        {
            set => SetShapeFillProperty(() =>
                {
                    String mime = ClipboardPictureUtils.GetMimeForFile(value);

                    InsertPictureInSelectedShape(value, mime, DocumentLibrary.FillType.FILL_TEXTURE);
                }, true, PICTURE_TYPES);
        }

        public Decimal FillPictureOpacity
        {
            get => this.GetShapeFillProperty<Decimal>(
                () => IShapeEditor.getPictureOpacity(), PICTURE_TYPES);
            // The cast to uint drops any fraction (50.9 becomes 50) and throws OverflowException
            // for values outside uint's range, such as -1.
            set => SetShapeFillProperty(() => IShapeEditor.setPictureOpacity((uint)value), false, PICTURE_TYPES);
        }

        public bool FillPictureTile
        {
            // Tiling is read from the fill type alone: a texture fill counts as tiled, and every
            // other fill type, solid included, counts as not tiled.
            get => FillType == DocumentLibrary.FillType.FILL_TEXTURE;
            set => SetShapeFillProperty(() =>
                {
                    IShapeEditor.setTiled(value);

                    NotifyPropertyChanged(nameof(FillType));

                    // FillType is read after setTiled, so the branch follows the current fill
                    // type. FILL_PICTURE re-announces the four edge offsets; FILL_TEXTURE
                    // re-announces offset, scale, alignment and flip.
                    if (FillType == DocumentLibrary.FillType.FILL_PICTURE)
                    {
                        NotifyPropertyChanged(nameof(FillPictureOffsetLeft));
                        NotifyPropertyChanged(nameof(FillPictureOffsetRight));
                        NotifyPropertyChanged(nameof(FillPictureOffsetTop));
                        NotifyPropertyChanged(nameof(FillPictureOffsetBottom));
                    }
                    else if (FillType == DocumentLibrary.FillType.FILL_TEXTURE)
                    {
                        NotifyPropertyChanged(nameof(FillTextureOffsetX));
                        NotifyPropertyChanged(nameof(FillTextureOffsetY));
                        NotifyPropertyChanged(nameof(FillTextureScaleX));
                        NotifyPropertyChanged(nameof(FillTextureScaleY));
                        NotifyPropertyChanged(nameof(TextureAlignment));
                        NotifyPropertyChanged(nameof(TextureFlipMode));
                    }
                }, true, PICTURE_TYPES);
        }

        /* PICTURE OFFSET SETTINGS */

        public Decimal FillPictureOffsetLeft
        {
            get => GetShapePictureOffset(DocumentLibrary.FillPictureOffset.LEFT);
            set => SetShapePictureOffset(DocumentLibrary.FillPictureOffset.LEFT, value);
        }

        public Decimal FillPictureOffsetRight
        {
            get => GetShapePictureOffset(DocumentLibrary.FillPictureOffset.RIGHT);
            set => SetShapePictureOffset(DocumentLibrary.FillPictureOffset.RIGHT, value);
        }

        public Decimal FillPictureOffsetTop
        {
            get => GetShapePictureOffset(DocumentLibrary.FillPictureOffset.TOP);
            set => SetShapePictureOffset(DocumentLibrary.FillPictureOffset.TOP, value);
        }

        public Decimal FillPictureOffsetBottom
        {
            get => GetShapePictureOffset(DocumentLibrary.FillPictureOffset.BOTTOM);
            set => SetShapePictureOffset(DocumentLibrary.FillPictureOffset.BOTTOM, value);
        }

        /// <summary>
        /// Edge offsets apply to FILL_PICTURE only, unlike the insert commands, which accept both
        /// picture types.
        /// </summary>
        private Decimal GetShapePictureOffset(DocumentLibrary.FillPictureOffset offsetType)
            => GetShapePictureProperty(() => IShapeEditor.getPictureFillOffset(offsetType));

        /// <summary>
        /// The decimal offset is truncated to int (12.7 becomes 12), and commit is false, so
        /// CommitChange is not called for offset edits.
        /// </summary>
        private void SetShapePictureOffset(DocumentLibrary.FillPictureOffset offsetType, Decimal offset)
            => SetShapePictureProperty(() => IShapeEditor.setPictureFillOffset(offsetType, (int)offset), false);

        /* TEXTURE SETTINGS */

        public Decimal FillTextureOffsetX
        {
            // Texture offsets reach the editor as whole ints. The getter widens the editor's value
            // to decimal for binding.
            get => GetShapeTextureProperty(() => IShapeEditor.getTileOffsetX());
            set => SetShapeTextureProperty(() => IShapeEditor.setTileOffsetX((int)value), false);
        }

        public Decimal FillTextureOffsetY
        {
            get => GetShapeTextureProperty(() => IShapeEditor.getTileOffsetY());
            set => SetShapeTextureProperty(() => IShapeEditor.setTileOffsetY((int)value), false);
        }

        public Decimal FillTextureScaleX
        {
            // The editor stores scale as a fraction and the property shows a percentage: 1.25f
            // reads as 125, and setting 80 stores 0.8f.
            get => GetShapeTextureProperty(() => (Decimal)IShapeEditor.getTileScaleX() * 100);
            set => SetShapeTextureProperty(() => IShapeEditor.setTileScaleX((float)value / 100), false);
        }

        public Decimal FillTextureScaleY
        {
            get => GetShapeTextureProperty(() => (Decimal)IShapeEditor.getTileScaleY() * 100);
            set => SetShapeTextureProperty(() => IShapeEditor.setTileScaleY((float)value / 100), false);
        }

        public DocumentLibrary.RectAlignment TextureAlignment
        {
            get => GetShapeTextureProperty(() => IShapeEditor.getTileRectAlignment());
            // Alignment and flip pass commit true, unlike the numeric texture values above.
            set => SetShapeTextureProperty(() => IShapeEditor.setTileRectAlignment(value), true);
        }

        public DocumentLibrary.TileFlipMode TextureFlipMode
        {
            get => GetShapeTextureProperty(() => IShapeEditor.getTileFlipMode());
            set => SetShapeTextureProperty(() => IShapeEditor.setTileFlipMode(value), true);
        }

        /// <summary>
        /// Reads the whole file into memory and passes the bytes, their count as uint, the MIME and
        /// the fill type to setPictureFill. FillPictureTile and FillType are re-announced
        /// afterwards because the fill type was just set.
        /// </summary>
        private void InsertPictureInSelectedShape(String path, String mime, DocumentLibrary.FillType fillType)
        {
            // With a null MIME the file is never read. An error naming the path is logged under
            // this method's name instead.
            if (mime != null)
            {
                var bytes = File.ReadAllBytes(path);
                var length = (uint)bytes.Length;

                IShapeEditor.setPictureFill(bytes, length, mime, fillType);

                NotifyPropertyChanged(nameof(FillPictureTile));
                NotifyPropertyChanged(nameof(FillType));
            }
            else
            {
                Log.WriteError(nameof(InsertPictureInSelectedShape),
                    "No mime provided for "
                        + path + ". Picture not added.");
            }
        }

        /// <summary>
        /// These four helpers tie a property to a single fill type, picture or texture, when
        /// calling GetShapeFillProperty and SetShapeFillProperty.
        /// </summary>
        private R GetShapePictureProperty<R>(Func<R> getter)
            => GetShapeFillProperty(getter, DocumentLibrary.FillType.FILL_PICTURE);

        private void SetShapePictureProperty(Action setter, Boolean commit)
            => SetShapeFillProperty(setter, commit, DocumentLibrary.FillType.FILL_PICTURE);

        private R GetShapeTextureProperty<R>(Func<R> getter)
            => GetShapeFillProperty(getter, DocumentLibrary.FillType.FILL_TEXTURE);

        private void SetShapeTextureProperty(Action setter, Boolean commit)
            => SetShapeFillProperty(setter, commit, DocumentLibrary.FillType.FILL_TEXTURE);
    }

    /// <summary>
    /// Exposes solid fill color and opacity, each tied to FILL_SOLID.
    /// </summary>
    class SolidFillViewModel : BaseShapeFillPropertiesViewModel {
        public SolidFillViewModel(IShapeEdit implementer) : base(implementer) { }

        public ColorItem FillColor
        {
            get => GetShapeFillSolidProperty(() => ToColorItem(IShapeEditor.getFillColor()));
            set
            {
                if (value != null)
                {
                    // The current FillColorOpacity is sent along with the new color, so a color
                    // change keeps the opacity. Decimal.ToUInt32 truncates fractions and throws
                    // OverflowException on out-of-range values. A null color is ignored.
                    SetShapeFillSolidProperty(
                        () => IShapeEditor.setFillColor(ToDrawMLColor(value), Decimal.ToUInt32(FillColorOpacity)),
                        true);
                }
            }
        }

        public Decimal FillColorOpacity
        {
            get => GetShapeFillSolidProperty(() => IShapeEditor.getFillColorOpacity());
            // Opacity edits are not committed. FillColor is re-announced so bindings read the
            // color again after the opacity changes.
            set => SetShapeFillSolidProperty(() =>
                {
                    IShapeEditor.setFillColorOpacity((uint)value);

                    NotifyPropertyChanged(nameof(FillColor));
                }, false);
        }

        private R GetShapeFillSolidProperty<R>(Func<R> getter)
            => GetShapeFillProperty(getter, DocumentLibrary.FillType.FILL_SOLID);

        private void SetShapeFillSolidProperty(Action setter, Boolean commit)
            => SetShapeFillProperty(setter, commit, DocumentLibrary.FillType.FILL_SOLID);
    }
}

/*
 * Stores WPF drawings as files named by id in one storage folder and keeps their ids in the active
 * storage index. Cloud blobs reach disk through StoreDownloadedDrawings, which also reports each
 * blob back as an index entry. An ImageDrawing is written as PNG and any other drawing as XAML.
 * LoadDrawing reads XAML first and falls back to decoding a bitmap, so both formats can share one
 * folder. LoadDrawingsAsync walks the index paths and loads each file by name.
 */
using Newtonsoft.Json;
using OfficeSuite.BrivoVia.Data;
using PDFCommon.Stamps;
using PDFCommon.Stamps.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace PDFCommon
{
    /// <summary>
    /// Pairs a storage id, which is also the file name, with its drawing; the drawing is null when
    /// LoadDrawingsAsync could not read the file.
    /// </summary>
    public class DrawingsStorageItem
    {
        public DrawingsStorageItem (String id, Drawing drawing)
        {
            Id = id;
            Drawing = drawing;
        }
        public String Id { protected set; get; }

        public Drawing Drawing { protected set; get; }
    }

    class DrawingsStorage
    {
        /// <summary>
        /// Adds all specified cloud drawings to storage.
        /// </summary>
        /// <param name="cloudDrawings">The blobs.</param>
        public static void StoreDownloadedDrawings(List<Blob> cloudDrawings, out List<SyncedIndexEntry> entries)
        {
            entries = new List<SyncedIndexEntry>();

            // One entry per blob, empty ones included, with the cloud prefix stripped from the
            // key; a null or empty value means the drawing is gone from the cloud, so the entry is
            // marked deleted at the blob's own timestamp.
            entries = cloudDrawings.Select(d =>
                    new
                    {
                        entryVal = new SyncedIndexEntry(CloudStorageComm.StripPrefixedCloudKey(d.Key), d.Timestamp),
                        isDeleted = String.IsNullOrEmpty(d.Value)
                    }).Select(x =>
                    {
                        if (x.isDeleted)
                        {
                            x.entryVal.MarkDeletedFromCloud(x.entryVal.Timestamp);
                        }
                        return x.entryVal;
                    }).ToList();

            // Only blobs with content are written, under the id from the parsed JSON rather than
            // the blob key.
            foreach (var drawingBlob in cloudDrawings.Where(d => !String.IsNullOrEmpty(d.Value)).ToList())
            {
                try
                {
                    AndroidSignature drawingDefinition = JsonConvert
                          .DeserializeObject<AndroidSignature>(drawingBlob.Value);
                    Drawing drawing = DrawingsSerialization.GetDrawingFromAndroidSignature(drawingDefinition);
                    // Freezing makes the drawing read-only and usable from other threads.
                    drawing.Freeze();
                    AddFile(drawing, drawingDefinition.Id.ToString());
                }
                catch (Exception e)
                {
                    // A failure to parse, convert or write drops the entry whose id matches the
                    // stripped blob key, ignoring case, so that blob is not reported back as
                    // stored.
                    entries.RemoveAll(m => string.Equals(m.Id, CloudStorageComm.StripPrefixedCloudKey(drawingBlob?.Key ?? ""),
                        StringComparison.InvariantCultureIgnoreCase));
                }
            }
        }

        public static Task<IEnumerable<DrawingsStorageItem>> LoadDrawingsAsync()
        {
            // Runs on the thread pool; items keep index order, and a file that cannot be read
            // still yields an item with a null drawing.
            return Task.Run(async () =>
            {
                IDrawingsStorageIndex index = await DrawingsStorageIndexFactory.LoadActiveIndexAsync();

                List<DrawingsStorageItem> items = new List<DrawingsStorageItem>();

                foreach (var drawingPath in index.Paths)
                {
                    var drawing = LoadDrawing(drawingPath);
                    drawing?.Freeze();
                    items.Add(new DrawingsStorageItem(drawingPath, drawing));
                }
                return (IEnumerable<DrawingsStorageItem>)items;
            });
        }

        static void AddFile(Drawing drawing, String drawingId)
        {
            using (Stream stream = File.Create(Path.Combine(DrawingsStoragePaths.Location.FullName, drawingId)))
            {
                if (drawing is ImageDrawing)
                {
                    PngBitmapEncoder png = new PngBitmapEncoder();
                    BitmapSource source = ((ImageDrawing)drawing).ImageSource as BitmapSource;
                    png.Frames.Add(BitmapFrame.Create(source));
                    png.Save(stream);
                }
                else
                {
                    XamlWriter.Save(drawing, stream);
                }
            }
        }

        /// <summary>
        /// A null or empty id gets a new GUID. The file is written before returning, but the id is
        /// added to the index in a continuation, so the index may not list it yet.
        /// </summary>
        public static DrawingsStorageItem Add(Drawing drawing, String drawingId = null)
        {
            String id = String.IsNullOrEmpty(drawingId) ? Guid.NewGuid().ToString() : drawingId;
            AddFile(drawing, id);

            DrawingsStorageIndexFactory.LoadActiveIndexAsync().ContinueWith(t =>
            {
                t.Result.AddDrawingAsync(id);
            });
            return new DrawingsStorageItem(id, drawing);
        }

        public static Task RemoveAsync(String id)
        {
            return Task.Run(async () =>
            {
                await (await DrawingsStorageIndexFactory.LoadActiveIndexAsync()).RemoveDrawingAsync(id);
            });
        }

        /// <summary>
        /// Any failure to read the file as a XAML Drawing, a missing file included, lands in the
        /// catch; with loadImages false that ends in null.
        /// </summary>
        public static Drawing LoadDrawing(String id, bool loadImages = true)
        {
            String path = Path.Combine(DrawingsStoragePaths.Location.FullName, id);
            try
            {
                using (Stream fileStream = File.OpenRead(path))
                {
                    var drawing = (Drawing)XamlReader.Load(fileStream);
                    return drawing;
                }
            }
            catch
            {
                if (!loadImages)
                    return null;

                try
                {
                    BitmapImage imageSource = new BitmapImage();
                    imageSource.BeginInit();
                    imageSource.UriSource = new Uri(path);
                    imageSource.CacheOption = BitmapCacheOption.OnLoad;
                    imageSource.EndInit();
                    return RubberStampFactory.Create(imageSource);
                }
                catch 
                {
                    return null;
                }
            }
        }
    }
}

/*
 * Stores signature and stamp drawings as files under DrawingsStoragePaths.Location, one file per
 * id, and keeps their ids in the active drawings index. A drawing is written as PNG when it is an
 * ImageDrawing and as XAML otherwise, and LoadDrawing reads a file back by trying XAML first and
 * then a bitmap. StoreDownloadedDrawings turns cloud blobs into index entries and files, and
 * LoadDrawingsAsync rebuilds the drawings listed in the index on a pool thread. Add and
 * RemoveAsync change the stored file and the index. Drawings are frozen after creation so they can
 * be used from another thread.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using OfficeSuite.BrivoVia.Data;
using Newtonsoft.Json;
using PDFApp.Stamps;
using PDFApp.Stamps.Data;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using QuareFen.Logging;
//----------------------------------------------------------------------------------------------
namespace PDFApp
{
    /// <summary>
    /// Pairs a stored drawing with the id that is also its file name.
    /// </summary>
    public class DrawingsStorageItem
    {
        public string Id { get; protected set; }
        public Drawing Drawing { get; protected set; }

        public DrawingsStorageItem(string id, Drawing drawing)
        {
            this.Id = id;
            this.Drawing = drawing;
        }
    }
//----------------------------------------------------------------------------------------------
    class DrawingsStorage
    {
        /// <summary>
        /// Trebuie apelată numai din contextul firului de execuţie principal.
        /// </summary>
        public static void StoreDownloadedDrawings(List<Blob> cloudDrawings, out List<SyncedIndexEntry> entries)
        {
            entries = new List<SyncedIndexEntry>();

            // Every blob gets an entry, whether or not it has data. A blob with a null or empty
            // Value counts as deleted and is marked so at its own timestamp. Example: blobs A with
            // data and B empty give two entries, with B marked deleted.
            entries = cloudDrawings.Select(d => new
            {
                entryVal = new SyncedIndexEntry(CloudStorageComm.StripPrefixedCloudKey(d.Key), d.Timestamp),
                isDeleted = string.IsNullOrEmpty(d.Value)
            })
            .Select(x =>
            {
                if (x.isDeleted)
                {
                    x.entryVal.MarkDeletedFromCloud(x.entryVal.Timestamp);
                }
                return x.entryVal;
            })
            .ToList();

            // Only blobs that have data produce files, and each file is named by the deserialized
            // signature's Id rather than by the blob key.
            foreach (Blob drawingBlob in cloudDrawings.Where(d => !string.IsNullOrEmpty(d.Value)).ToList())
            {
                AndroidSignature drws;
                // Any failure to parse, convert or write removes the entries whose id matches this
                // blob's stripped key, compared case-insensitively, so the returned list does not
                // include this blob.
                try
                {
                    drws = JsonConvert.DeserializeObject<AndroidSignature>(drawingBlob.Value);
                    var drw = DrawingsSerialization.GetDrawingFromAndroidSignature( drws );
                    drw.Freeze();
                    // this has to be synchronous because the index must be saved in the end
                    AddFile(drw, drws.Id.ToString());
                }
                catch (Exception ex)
                {
                    // removing the en index entry because could not download the corresponding file.
                    // It is highly likely that the drawing was deleted from the back-end while the client was off.
                    entries.RemoveAll(m => String.Equals(m.Id, CloudStorageComm.StripPrefixedCloudKey(drawingBlob?.Key ?? ""), StringComparison.InvariantCultureIgnoreCase));
                }
            }
        }
        /// <summary>Does not block thread</summary>
        public static Task<IEnumerable<DrawingsStorageItem>> LoadDrawingsAsync()
        {
            // Runs on a pool thread, and each loaded drawing is frozen so the result can be used
            // from the UI thread.
            return Task.Run(async () =>
            {
                IDrawingsStorageIndex index = await DrawingsStorageIndexFactory.LoadActiveIndexAsync();
                List<DrawingsStorageItem> drawings = new List<DrawingsStorageItem>();

                foreach (string item in index.Paths)
                {
                    // A file that can't be read in either format yields null, and the item is
                    // still added with a null Drawing, so callers must allow for it.
                    Drawing drawing = LoadDrawing(item);
                    if (drawing != null)
                        drawing.Freeze();

                    drawings.Add(new DrawingsStorageItem(item, drawing));
                }
                // The cast gives the lambda the return type that
                // Task<IEnumerable<DrawingsStorageItem>> needs.
                return (IEnumerable<DrawingsStorageItem>)drawings;
            });
        }

        private static void AddFile(Drawing drawing, string drawingId)
        {
            // File.Create overwrites any existing file with the same id.
            using (FileStream file = File.Create(Path.Combine(DrawingsStoragePaths.Location.FullName, drawingId)))
            {
                // The format must match what LoadDrawing reads: an ImageDrawing is saved as a PNG
                // of its bitmap and everything else as XAML.
                if (drawing is ImageDrawing)
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    BitmapSource bitmapSource = (drawing as ImageDrawing).ImageSource as BitmapSource;

                    encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                    encoder.Save(file);
                }
                else
                {
                    XamlWriter.Save(drawing, file);
                }
            }
        }

        public static DrawingsStorageItem Add(Drawing drawing, string drawingId = null)
        {
            // A null or empty id is replaced by a new GUID string, which also becomes the file
            // name.
            var id = string.IsNullOrEmpty(drawingId) ? Guid.NewGuid().ToString() : drawingId;
            AddFile(drawing, id);

#pragma warning disable 4014
            DrawingsStorageIndexFactory.LoadActiveIndexAsync().ContinueWith(t =>
            {
                IDrawingsStorageIndex index = t.Result; // unblocking getter
                index.AddDrawingAsync(id);
            });
#pragma warning restore 4014
            return new DrawingsStorageItem(id, drawing);
        }

        public static Task RemoveAsync(string id)
        {
            // Runs on a pool thread, and this method deletes no file itself.
            return Task.Run(async () =>
            {
                IDrawingsStorageIndex index = await DrawingsStorageIndexFactory.LoadActiveIndexAsync(); // unblocking getter
                await index.RemoveDrawingAsync(id);
            });
        }

        public static Drawing LoadDrawing(string id, bool loadImages = true)
        {
            string path = Path.Combine(DrawingsStoragePaths.Location.FullName, id);

            // XAML is tried first. Any exception, including a missing file, falls through to the
            // bitmap attempt.
            try
            {
                using (FileStream file = File.OpenRead(path))
                {
                    var ret = (Drawing)XamlReader.Load(file);
                    return ret;
                }
            }
            catch
            {
                // With loadImages false, a file that isn't XAML returns null.
                if (!loadImages)
                {
                    return null;
                }

                try
                {
                    BitmapImage bmpImage = new BitmapImage();

                    bmpImage.BeginInit();
                    bmpImage.UriSource = new Uri(path);
                    // OnLoad reads the whole image during EndInit, so the file is not kept open
                    // afterwards.
                    bmpImage.CacheOption = BitmapCacheOption.OnLoad;
                    bmpImage.EndInit();

                    // Wraps the bitmap in an ImageDrawing scaled to at most 200 units on each
                    // side.
                    return RubberStampFactory.Create(bmpImage);
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}

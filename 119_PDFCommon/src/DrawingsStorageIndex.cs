/*
 * Keeps drawing file names in Paths and persists them through the base class's Save. LoadAsync
 * rebuilds Paths from files in the index file's folder, keeping only names the saved index lists,
 * newest creation time first. Adding and removing save after each change, and removing also
 * deletes the file.
 */
using PDFCommon.Stamps;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PDFCommon
{
    public class DrawingsStorageIndex : DrawingsStorageIndexBase
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public override List<String> Paths { get; internal set; }

        public DrawingsStorageIndex()
        {
            Paths = new List<string>();
        }

        public static Task<IDrawingsStorageIndex> LoadAsync(String path)
        {
            return Task.Run<IDrawingsStorageIndex>(() =>
            {
                var value = Load<DrawingsStorageIndex>(path);
                DirectoryInfo directoryInfo = new DirectoryInfo(Path.GetDirectoryName(path));

                var indexPaths = new List<String>(value.Paths);
                value.Paths.Clear();
                // Example: saved a, b, c with only a and c on disk, c created later, gives c, a.
                value.Paths.AddRange(directoryInfo.EnumerateFiles()
                    .Where(fi => indexPaths.Contains(fi.Name)).OrderByDescending(e => e.CreationTimeUtc).Select(e => e.Name).ToList());

                return value;
            });
        }

        protected override void DoAddDrawing(string id)
        {
            Paths.Add(id);
            // Save errors reach the caller; the id stays in memory even if it was not written.
            Save();
        }

        protected override void DoRemoveDrawing(string id)
        {
            Paths.Remove(id);
            Save();

            File.Delete(Path.Combine(DrawingsStoragePaths.Location.FullName, id));
        }
    }
}

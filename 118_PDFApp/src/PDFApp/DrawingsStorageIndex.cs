/*
 * Index of stored drawing ids, held as a list of file names. LoadAsync reloads it on a pool thread
 * and reconciles it with the files on disk, and each add or remove edits the list and calls Save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PDFApp.Stamps;

namespace PDFApp
{
    public class DrawingsStorageIndex : DrawingsStorageIndexBase
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public override List<string> Paths { get; internal set; }

        public DrawingsStorageIndex()
        {
            Paths = new List<string>();
        }

        public static Task<IDrawingsStorageIndex> LoadAsync(string path)
        {
            return Task.Run( () =>
            {
                IDrawingsStorageIndex index = Load<DrawingsStorageIndex>(path);

                DirectoryInfo di = new DirectoryInfo( Path.GetDirectoryName(path) );
                List<string> indexPaths = new List<string>(index.Paths);
                index.Paths.Clear();

                // Keeps only ids that still have a file in the index's directory, ordered newest
                // creation time first. Ids with no file are dropped and files not listed are
                // ignored. Example: saved [a, b, c] with only a and c on disk, c newer, gives [c,
                // a].
                index.Paths.AddRange( di.EnumerateFiles().Where( fi => indexPaths.Contains( fi.Name ) ).OrderByDescending( e => e.CreationTimeUtc ).Select( e => e.Name ).ToList() );
				return index;
            });
        }

        protected override void DoAddDrawing(string id)
        {
            Paths.Add(id);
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

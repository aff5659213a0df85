/*
 * Base for a drawings index that holds a list of paths and the location of its XAML file. The
 * async add and remove methods run the virtual hooks on a thread-pool task. The hooks do nothing
 * unless a subclass overrides them. Loading and saving go through XamlSerializedFile.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PDFCommon.Stamps
{
    public abstract class DrawingsStorageIndexBase : IDrawingsStorageIndex, IXamlSerializable
    {
        public virtual List<string> Paths { get; internal set; }
        protected string XamlFilePath { get; set; }

        protected virtual void DoAddDrawing(string id)
        {
        }

        protected virtual void DoRemoveDrawing(string id)
        {
        }

        /// <summary>
        /// The hook runs off the caller's thread, and any exception it throws surfaces only through
        /// the returned task.
        /// </summary>
        public Task AddDrawingAsync(string id)
        {
            var task = Task.Run(() =>
            {
                DoAddDrawing(id);
            });

            return task;
        }

        public Task RemoveDrawingAsync(string id)
        {
            var task = Task.Run(() =>
            {
                DoRemoveDrawing(id);
            });

            return task;
        }

        /// <summary>
        /// Loads an index of the requested type from the given path via XamlSerializedFile.
        /// </summary>
        protected static T Load<T>(string path) where T : IDrawingsStorageIndex, IXamlSerializable, new()
        {
            var index = XamlSerializedFile.LoadFromFile<T>(path, false);

            return index;
        }

        protected void Save()
        {
            XamlSerializedFile.Save<DrawingsStorageIndexBase>(this);
        }

        public void StoreXamlFilePath(string path)
        {
            XamlFilePath = path;
        }

        public string GetXamlFilePath()
        {
            return XamlFilePath;
        }
    }
}

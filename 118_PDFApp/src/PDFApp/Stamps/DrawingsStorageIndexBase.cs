/*
 * Base for drawing index types stored as XAML files. AddDrawingAsync and RemoveDrawingAsync run
 * the virtual DoAddDrawing and DoRemoveDrawing hooks on the thread pool; the hooks do nothing
 * unless a subclass overrides them. The file path is kept in XamlFilePath through
 * StoreXamlFilePath and GetXamlFilePath. Saving and loading go through XamlSerializedFile.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PDFApp.Stamps
{
    public abstract class DrawingsStorageIndexBase : IDrawingsStorageIndex, IXamlSerializable
    {
        #region "Public properties"

        public virtual List<string> Paths { get; internal set; }

        protected string XamlFilePath { get; set; }

        #endregion

        #region "Private / protected methods"

        protected virtual void DoAddDrawing(string id) { }
        protected virtual void DoRemoveDrawing(string id) { }

        #endregion

        #region "Public methods"

        /// <summary>
        /// Nothing here serializes calls, so an add and a remove started together may run at the
        /// same time.
        /// </summary>
        public Task AddDrawingAsync(string id)
        {
            return Task.Run(() => DoAddDrawing(id));
        }

        public Task RemoveDrawingAsync(string id)
        {
            return Task.Run(() => DoRemoveDrawing(id));
        }

        protected static T Load<T>(string path) where T : IDrawingsStorageIndex, IXamlSerializable, new()
        {
            var index = XamlSerializedFile.LoadFromFile<T>(path, false);
            return index;
        }

        protected void Save()
        {
            XamlSerializedFile.Save(this);
        }

        public void StoreXamlFilePath(string path)
        {
            this.XamlFilePath = path;
        }

        public string GetXamlFilePath()
        {
            return this.XamlFilePath;
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using OfficeSuite.DragAndDrop.Wpf.Utils;

namespace OfficeSuite.DragAndDrop.Wpf
{
    /// <summary>
    /// A data object for drag and drop and the clipboard whose files are produced only when a target
    /// asks for them: each <see cref="FileDescriptor"/> opens its contents on demand. The start action
    /// runs before the contents are read and the end action after, so a caller can release what the
    /// reads handed out.
    /// </summary>
    public class AsyncDataObject : IDataObject
    {
        public const string FileGroupDescriptorFormat = "FileGroupDescriptorW";
        public const string PreferredDropEffectFormat = "Preferred DropEffect";

        private readonly DataObject data = new DataObject();
        private readonly Action<AsyncDataObject> startAction;
        private readonly Action<AsyncDataObject> endAction;
        private List<FileDescriptor> fileDescriptors = new List<FileDescriptor>();
        private string[] files;

        public AsyncDataObject(Action<AsyncDataObject> startAction, Action<AsyncDataObject> endAction)
        {
            this.startAction = startAction;
            this.endAction = endAction;
        }

        /// <summary>One file offered by the data object; its contents are opened when read.</summary>
        public class FileDescriptor
        {
            public string Name { get; set; }

            public DateTime? ChangeTimeUtc { get; set; }

            public Func<Stream> StreamContents { get; set; }
        }

        public DragDropEffects PreferredDropEffect
        {
            set => data.SetData(PreferredDropEffectFormat, new MemoryStream(BitConverter.GetBytes((int)value)));
        }

        /// <summary>Offers the files as a file group descriptor and, once read, as a file drop list.</summary>
        public void SetData(IEnumerable<FileDescriptor> descriptors)
        {
            fileDescriptors = descriptors.ToList();
            files = null;
        }

        /// <summary>Copies every format of another data object into this one.</summary>
        public void ImportDataObject(IDataObject dataObject)
        {
            foreach (string format in dataObject.GetFormats(false))
            {
                data.SetData(format, dataObject.GetData(format, false));
            }
        }

        public object GetData(string format) => GetData(format, true);

        public object GetData(Type format) => GetData(format.FullName, true);

        public object GetData(string format, bool autoConvert)
        {
            if (fileDescriptors.Count > 0)
            {
                if (format == FileGroupDescriptorFormat)
                {
                    return FileGroupDescriptor.Write(fileDescriptors.Select(d => (Path.GetFileName(d.Name), d.ChangeTimeUtc)));
                }

                if (format == DataFormats.FileDrop)
                {
                    return files ??= WriteFiles();
                }
            }

            return data.GetData(format, autoConvert);
        }

        public bool GetDataPresent(string format) => GetDataPresent(format, true);

        public bool GetDataPresent(Type format) => GetDataPresent(format.FullName, true);

        public bool GetDataPresent(string format, bool autoConvert) => GetFormats(autoConvert).Contains(format);

        public string[] GetFormats() => GetFormats(true);

        public string[] GetFormats(bool autoConvert)
        {
            var formats = data.GetFormats(autoConvert);
            return fileDescriptors.Count > 0
                ? formats.Concat(new[] { FileGroupDescriptorFormat, DataFormats.FileDrop }).Distinct().ToArray()
                : formats;
        }

        public void SetData(object data) => this.data.SetData(data);

        public void SetData(string format, object data) => this.data.SetData(format, data);

        public void SetData(Type format, object data) => this.data.SetData(format, data);

        public void SetData(string format, object data, bool autoConvert) => this.data.SetData(format, data, autoConvert);

        /// <summary>Reads every descriptor's contents into files of a new temporary folder.</summary>
        private string[] WriteFiles()
        {
            startAction?.Invoke(this);
            try
            {
                var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                var result = new List<string>();
                foreach (var descriptor in fileDescriptors)
                {
                    var path = Path.Combine(folder, Path.GetFileName(descriptor.Name.Replace('\\', Path.DirectorySeparatorChar)));
                    using (var target = File.Create(path))
                    {
                        descriptor.StreamContents()?.CopyTo(target);
                    }

                    if (descriptor.ChangeTimeUtc.HasValue)
                    {
                        File.SetLastWriteTimeUtc(path, descriptor.ChangeTimeUtc.Value);
                    }

                    result.Add(path);
                }

                return result.ToArray();
            }
            finally
            {
                endAction?.Invoke(this);
            }
        }
    }
}

/*
 * Abstract base for cloud and local nodes that holds their shared metadata and keeps the relative
 * path in one form, where only directories end in a separator. Subclasses fix the directory flag
 * through the constructor and use CopyFromBase to copy the shared fields into a new instance.
 */
namespace Synchronizer.Common
{
    using Synchronizer.Common.Extensions;
    using System;
    using System.IO;

    public abstract class BaseNode : INode
    {
        private string cloudRelativePath;

        protected BaseNode(bool isDirectory)
        {
            this.IsDirectory = isDirectory;
        }

        public string Name { get; set; }

        public bool IsDirectory { get; }

        public long Size { get; set; }

        public string Checksum { get; set; }

        public string ContentType { get; set; }

        public DateTime Modified { get; set; }

        public DateTime Created { get; set; }

        public string CloudRelativePath
        {
            get
            {
                return this.cloudRelativePath;
            }

            set
            {
                // One trailing separator is stripped and then added back only for directories: on
                // Windows "a\b" or "a\b\" becomes "a\b\" for a directory and "a\b" for a file. A
                // null value makes CleanDirSuffix throw.
                this.cloudRelativePath = $"{PathExtensions.CleanDirSuffix(value)}{(this.IsDirectory ? Path.DirectorySeparatorChar.ToString() : string.Empty)}";
            }
        }

        protected virtual void CopyFromBase(BaseNode node)
        {
            // A null path is skipped because the setter would throw on it, so the copy keeps its
            // current path instead.
            if (node.CloudRelativePath != null)
            {
                this.CloudRelativePath = node.CloudRelativePath;
            }

            this.Name = node.Name;
            this.Size = node.Size;
            this.ContentType = node.ContentType;
            this.Modified = node.Modified;
            this.Created = node.Created;
            this.Checksum = node.Checksum;
        }

        public abstract bool IsAtRootLevel();
    }
}

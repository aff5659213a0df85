/*
 * Defines a serializable record that links a cloud file's FileKey to its local download path and
 * to its name and path in the cloud. DataContract serialization writes the four private fields
 * under the given member names, so changing those names changes the stored format and breaks
 * reading of existing data.
 */
using MiraLor.FileSystemInteractions.XmlSerialization;
using System;
using System.Runtime.Serialization;

namespace MiraLor.Cloud.DataStorage.XmlSerialization{
    [DataContract(Name = "CloudFileData", Namespace = "http://quarefen.com")]
    public class CloudFileData {

        [DataMember(Name = "FileKey")]
        private FileKey _fileKey;
        [DataMember(Name = "DownloadedFilePath")]
        private string _downloadedFilePath;
        [DataMember(Name = "CloudFileName")]
        private string _cloudFileName;
        [DataMember(Name = "CloudFilePath")]
        private string _cloudFilePath;

        /// <summary>
        /// The null checks run only in this constructor. DataContractSerializer creates instances
        /// without calling a constructor, so deserialized records can still hold nulls.
        /// </summary>
        public CloudFileData(FileKey fileKey, string downloadedFilePath, string cloudFileName, string cloudFilePath) {
            if (fileKey == null) {
                throw new ArgumentNullException("fileKey");
            }
            if(downloadedFilePath == null) {
                throw new ArgumentNullException("downloadedFilePath");
            }
            if(cloudFileName == null) {
                throw new ArgumentNullException("cloudFileName");
            }
            if(cloudFilePath == null) {
                throw new ArgumentNullException("cloudFilePath");
            }
            _fileKey = fileKey;
            _downloadedFilePath = downloadedFilePath;
            _cloudFileName = cloudFileName;
            _cloudFilePath = cloudFilePath;
        }

        public FileKey FileKey {
            get => _fileKey;
            // This setter keeps the non-null rule for the key, but the CloudFileName and
            // CloudFilePath setters below accept null.
            set {
                if (value == null) {
                    throw new ArgumentNullException("fileKey cannot be null");
                }
                _fileKey = value;
            }
        }
        /// <summary>
        /// This property has no setter, so the download path stays fixed after construction apart
        /// from deserialization.
        /// </summary>
        public string DownloadedFilePath { get => _downloadedFilePath; }
        public string CloudFileName {
            get => _cloudFileName;
            set {
                _cloudFileName = value;
            }
        }
        public string CloudFilePath {
            get => _cloudFilePath;
            set {
                _cloudFilePath = value;
            }
        }
    }
}

using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Synchronizer.FileSystem.FilesHashing
{
    /// <summary>
    /// A file's MD5 as lowercase hex, the form in which the drive's Base64 digests are compared.
    /// </summary>
    public class ChecksumCalculator
    {
        public string Compute(string path)
        {
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            return Compute(stream);
        }

        public string Compute(Stream stream)
        {
            using var md5 = MD5.Create();
            var builder = new StringBuilder();
            foreach (byte b in md5.ComputeHash(stream))
            {
                builder.Append(b.ToString("x2"));
            }

            return builder.ToString();
        }
    }
}

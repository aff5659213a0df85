using System.Collections.Generic;
using System.Linq;
using OfficeSuite.BrivoVia.Data;
using Data = OfficeSuite.BrivoVia.Data;

namespace MiraLor.Cloud
{
    /// <summary>
    /// Builds a cloud file's path from the parent chain that its FileId carries: the outermost
    /// folder first and the file itself last. The drive's root, which has no name, is left out.
    /// </summary>
    public class CloudPathBuilder
    {
        /// <summary>
        /// The entries of the file's path, folder names without their trailing '/'.
        /// </summary>
        public IList<Data.FileId> Build(FileResult fileResult)
        {
            var ids = GetAsPath(fileResult);
            return ids.Select((id, index) => new Data.FileId
            {
                Account = id.Account,
                Key = id.Key,
                Name = index < ids.Count - 1 || fileResult.IsDirectory ? GetWellFormattedDirectoryName(id.Name) : id.Name,
            }).ToList();
        }

        public static IList<Data.FileId> GetAsPath(Data.FileId fileId)
        {
            var path = new List<Data.FileId>();
            for (var id = fileId; id != null; id = id.Parent)
            {
                if (!string.IsNullOrEmpty(GetWellFormattedDirectoryName(id.Name)))
                {
                    path.Insert(0, id);
                }
            }
            return path;
        }

        /// <summary>
        /// The service names folders with a trailing '/', for example "Reports/" is shown as "Reports".
        /// </summary>
        public static string GetWellFormattedDirectoryName(string name)
        {
            return name?.TrimEnd('/');
        }
    }
}

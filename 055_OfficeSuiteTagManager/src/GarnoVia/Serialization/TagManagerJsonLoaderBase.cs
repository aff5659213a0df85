/*
 * Reads a tag manager configuration file into one string and deserializes it with Json.NET into
 * TagManagerConfigJson. GetReadStream is the virtual point that supplies the stream. Any failure
 * while opening, reading or parsing becomes a TagManagerLoadingException.
 */
using OfficeSuite.TagManager.GarnoVia.Fetch;

using System;
using System.IO;

using Newtonsoft.Json;

namespace OfficeSuite.TagManager.GarnoVia.Serialization
{
    public class TagManagerJsonLoaderBase : ITagManagerLoader
    {
        public TagManagerConfigJson Load(string fileName)
        {
            try
            {
                using (var stream = GetReadStream(fileName))
                using (var reader = new StreamReader(stream))
                {
                    return JsonConvert.DeserializeObject<TagManagerConfigJson>(reader.ReadToEnd());
                }
            }
            catch (Exception ex)
            {
                // Callers catch a single exception type, and the original cause is kept as
                // InnerException.
                throw new TagManagerLoadingException("Tag manager configuration load failed.", ex);
            }
        }

        protected virtual Stream GetReadStream(string fileName)
        {
            // Open with read-only access throws when the file does not exist, since the file
            // is never created here.
            return File.Open(fileName, FileMode.Open, FileAccess.Read);
        }
    }
}

/*
 * Reads a configuration file whole into a string and deserializes it with Newtonsoft.Json.
 */
using OfficeSuite.TagManager.GarnoVia.Fetch;

namespace OfficeSuite.TagManager.GarnoVia.Serialization
{
	using System;
	using System.IO;
	using Newtonsoft.Json;

	public class TagManagerJsonLoader : ITagManagerLoader
	{
		public TagManagerConfigJson Load(string fileName)
		{
			try
			{
				// FileShare.Read lets other readers open the file while it is being read.
				using (var stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				using (var reader = new StreamReader(stream))
				{
					var json = reader.ReadToEnd();

					return JsonConvert.DeserializeObject<TagManagerConfigJson>(json);
				}
			}
			catch (Exception ex)
			{
				// Any failure, whether missing file, IO or malformed JSON, is rethrown as
				// TagManagerLoadingException with the cause inside.
				throw new TagManagerLoadingException("Tag manager configuration load failed.", ex);
			}
		}
	}
}

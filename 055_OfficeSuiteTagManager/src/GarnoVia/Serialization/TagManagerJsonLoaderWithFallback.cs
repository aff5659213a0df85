/*
 * Loads configuration with the System.Text.Json loader first. If that throws anything, it reads
 * the same file again with the Newtonsoft loader.
 */
using OfficeSuite.TagManager.GarnoVia.Fetch;

namespace OfficeSuite.TagManager.GarnoVia.Serialization
{
	using System;

	public class TagManagerJsonLoaderWithFallback : ITagManagerLoader
	{
		private readonly TagManagerSystemTextJsonLoader systemTextJsonLoader;
		private readonly TagManagerJsonLoader newtonsoftLoader;

		public TagManagerJsonLoaderWithFallback()
		{
			systemTextJsonLoader = new TagManagerSystemTextJsonLoader();
			newtonsoftLoader = new TagManagerJsonLoader();
		}

		public TagManagerConfigJson Load(string fileName)
		{
			try
			{
				return systemTextJsonLoader.Load(fileName);
			}
			catch (Exception)
			{
				// The first exception is dropped. If this second attempt also fails, its
				// TagManagerLoadingException reaches the caller.
				return newtonsoftLoader.Load(fileName);
			}
		}
	}
}

/*
 * Wraps a file path; the constructor throws ArgumentNullException when it is null.
 */
using System;

namespace MiraLor.PubSubEvents
{
	public class LocalRecentPayload
	{
		public LocalRecentPayload(string filePath)
		{
			FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
		}

		public string FilePath { get; private set; }
	}
}

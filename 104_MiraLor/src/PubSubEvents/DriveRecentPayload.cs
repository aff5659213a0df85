/*
 * Holds a file identifier built from an account and key, plus an application name. The constructor
 * throws ArgumentNullException for any null argument, so no property starts out null.
 */
using OfficeSuite.BrivoVia.Data;
using System;

namespace MiraLor.PubSubEvents
{
	public class DriveRecentPayload
	{
		public DriveRecentPayload(string account, string fileKey, string applicationName)
		{
			if (account == null) throw new ArgumentNullException(nameof(account));
			if (fileKey == null) throw new ArgumentNullException(nameof(fileKey));
			FileId = new FileId
			{
				Account = account,
				Key = fileKey,
			};
			ApplicationName = applicationName ?? throw new ArgumentNullException(nameof(applicationName));
		}

		public string ApplicationName { get; private set; }
		public FileId FileId { get; private set; }
	}
}

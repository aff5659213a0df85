/*
 * An in-app ids provider that offers no ids: an empty id list and empty product and in-app
 * strings.
 */
using System.Collections.Generic;
using MiraLor.WindowsStore.InApps;

namespace OfficeSuite.ApplicationLauncher
{
	internal class NullIInAppIdsProvider : IUwpInAppIdsProvider
	{
		public IEnumerable<string> SupportedInAppIds { get; } = new string[0];

		public string OneOffStoreProductId { get; } = string.Empty;

		public string OneOffInAppId { get; } = string.Empty;
	}
}

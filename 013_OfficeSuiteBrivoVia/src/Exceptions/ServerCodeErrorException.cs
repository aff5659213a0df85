using System;

namespace OfficeSuite.BrivoVia.Exceptions
{
	/// <summary>
	/// The service refused a call with one of its error codes.
	/// </summary>
	public class ServerCodeErrorException : BrivoViaException
	{
		public enum ApiErrorCode
		{
			FileNotFound,
			LockOnResource,
			InsufficientStorage,
			UserHasNoWriteAccess,
			UserHasNoFilefolderAccess,
			InvalidSectorAddress,
			FileFolderMoveDenySubfolderIntoParent,
			LockedByExpired,
			LockedByOnlinelibrary,
			ExpiredToken,
			ApikeyHasExpired,
			AuthenticationFailed,
			DeviceLimitReached
		}

		public ServerCodeErrorException(ApiErrorCode code, string message) : base(message)
		{
			Code = code;
		}

		public ApiErrorCode Code { get; }
	}
}

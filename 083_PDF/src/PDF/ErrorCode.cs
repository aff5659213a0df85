namespace PDF
{
	/// <summary>
	/// The engine's error codes, as Error.Code carries them. -984 (cancelled) and -989 (unsupported)
	/// are the codes that the wrapper itself names; the others stand apart from those two.
	/// </summary>
	public enum ErrorCode
	{
		OperationCanceled = -984,
		NotSupported = -989,
		InitErr = -1100,
		CorruptedFile,
		RenderFailed,
		FileLoadFailed,
		UnsupportedFileFormat,
		UnsupportedFileFormat1,
		UnsupportedFileFormat2,
		FileOpenFailed,
		InvalidArgument,
		CertAdd2ListFail,
		UnsupportedEncMethod,
		UnknownSigningError,
		HttpFailure,
		SignerCertExpired,
		TimestampExpired,
		UnsupportedFileExt
	}
}

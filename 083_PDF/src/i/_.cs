/*
 * Exception types for the C++ module. The generic Exception and ModuleLoadException each offer a
 * message constructor, a message-plus-inner constructor, and a protected serialization
 * constructor. ModuleLoadExceptionHandlerException also keeps a second, nested exception. Nested
 * holds fixed text describing that second failure.
 */
using System;

namespace i {
[Serializable]
class Exception : System.Exception {
	/// <summary>
	/// Used only when a serialized exception is being rebuilt.
	/// </summary>
	protected Exception(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base ( info, context ) {}
	public Exception(string message, System.Exception innerException) : base ( message, innerException ) {}
	public Exception(string message) : base ( message ) {}
}

[Serializable]
class ModuleLoadException : System.Exception {
	public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

	protected ModuleLoadException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base ( info, context ) {}
	public ModuleLoadException(string message, System.Exception innerException) : base(message, innerException) {}
	public ModuleLoadException(string message) : base(message) {}
}

/// <summary>
/// Raised when a second failure follows the one that stopped the C++ module from loading; it
/// carries both.
/// </summary>
[Serializable]
class ModuleLoadExceptionHandlerException : ModuleLoadException {
	public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException) : base(message, innerException) {
		NestedException = nestedException;
	}

	public System.Exception NestedException { get; }
}
}

namespace OfficeSuite.Protocols.Http
{
    using System;
    using System.Net;
    using System.Runtime.InteropServices;

    /// <summary>
    /// An exception for a failed Http request.
    /// </summary>
    public class HttpException : ExternalException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HttpException"/> class.
        /// </summary>
        public HttpException(int httpStatusCode)
        {
            // ErrorCode is overridden to return StatusCode, so 404 here also gives ErrorCode 404.
            StatusCode = httpStatusCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpException"/> class.
        /// </summary>
        public HttpException(HttpStatusCode httpStatusCode)
        {
            // The enum is stored as its numeric value, so HttpStatusCode.NotFound becomes 404.
            StatusCode = (int)httpStatusCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpException"/> class.
        /// </summary>
        public HttpException(int httpStatusCode, string message)
            : base(message)
        {
            StatusCode = httpStatusCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpException"/> class.
        /// </summary>
        public HttpException(HttpStatusCode httpStatusCode, string message)
            : base(message)
        {
            StatusCode = (int)httpStatusCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpException"/> class.
        /// </summary>
        public HttpException(int httpStatusCode, string message, Exception inner)
            : base(message, inner)
        {
            StatusCode = httpStatusCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpException"/> class.
        /// </summary>
        public HttpException(HttpStatusCode httpStatusCode, string message, Exception inner)
            : base(message, inner)
        {
            StatusCode = (int)httpStatusCode;
        }

        /// <summary>
        /// These constructors leave StatusCode at 0, so ErrorCode also reads 0 for exceptions built
        /// through them.
        /// </summary>
        private HttpException()
        {
        }

        private HttpException(string message)
            : base(message)
        {
        }

        private HttpException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The errorCode passed to the base is not what ErrorCode returns; the override always
        /// returns StatusCode.
        /// </summary>
        private HttpException(string message, int errorCode)
                            : base(message, errorCode)
        {
        }

        /// <summary>
        /// Gets the http status code.
        /// </summary>
        public int StatusCode { get; }

        /// <summary>
        /// Gets the error code(HRESULT) of this exception. For HttpExceptions, the error code equals the StatusCode.
        /// </summary>
        public override int ErrorCode => StatusCode;
    }
}

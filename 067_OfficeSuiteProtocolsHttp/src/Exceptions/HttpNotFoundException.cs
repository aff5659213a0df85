namespace OfficeSuite.Protocols.Http.Exceptions
{
    using System;
    using System.Net;

    /// <summary>
    /// Use when a scenario occurs in the code when a resource is not found in the server.
    /// </summary>
    public class HttpNotFoundException
        : HttpException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HttpNotFoundException"/> class.
        /// </summary>
        public HttpNotFoundException()
        : base(HttpStatusCode.NotFound)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpNotFoundException"/> class.
        /// </summary>
        public HttpNotFoundException(string message)
        : base(HttpStatusCode.NotFound, message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpNotFoundException"/> class.
        /// </summary>
        public HttpNotFoundException(string message, Exception innerException)
        : base(HttpStatusCode.NotFound, message, innerException)
        {
        }

        /// <summary>
        /// These pass any status code through unchanged. Only the public constructors guarantee
        /// StatusCode and ErrorCode of 404.
        /// </summary>
        private HttpNotFoundException(int httpStatusCode)
        : base(httpStatusCode)
        {
        }

        private HttpNotFoundException(HttpStatusCode httpStatusCode)
        : base(httpStatusCode)
        {
        }

        private HttpNotFoundException(int httpStatusCode, string message)
        : base(httpStatusCode, message)
        {
        }

        private HttpNotFoundException(HttpStatusCode httpStatusCode, string message)
        : base(httpStatusCode, message)
        {
        }

        private HttpNotFoundException(int httpStatusCode, string message, Exception inner)
        : base(httpStatusCode, message, inner)
        {
        }

        private HttpNotFoundException(HttpStatusCode httpStatusCode, string message, Exception inner)
        : base(httpStatusCode, message, inner)
        {
        }
    }
}

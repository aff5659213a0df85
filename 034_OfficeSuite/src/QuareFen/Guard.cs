using System;

namespace QuareFen
{
    /// <summary>
    /// Argument checks that throw when a condition fails.
    /// </summary>
    public static class Guard
    {
        /// <summary>
        /// Throws TException with the message when the condition holds.
        /// </summary>
        public static void Against<TException>(bool condition, string message)
            where TException : Exception
        {
            if (condition)
            {
                throw (TException)Activator.CreateInstance(typeof(TException), message);
            }
        }

        public static void ArgumentIsNotNull(object argument, string argumentName = null)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        public static void ArgumentIsNotNullOrEmpty(string argument, string argumentName = null)
        {
            if (string.IsNullOrEmpty(argument))
            {
                throw new ArgumentException("The value cannot be null or empty.", argumentName);
            }
        }

        public static void ThrowExceptionIfNull(object argument, string argumentName)
        {
            ArgumentIsNotNull(argument, argumentName);
        }
    }
}

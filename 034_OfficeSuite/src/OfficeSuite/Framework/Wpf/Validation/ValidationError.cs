using System;

namespace OfficeSuite.Framework.Wpf.Validation
{
    /// <summary>
    /// Represents an error that may be returned from localized property validation.
    /// </summary>
    internal class ValidationError
    {
        public ValidationError(string localizedError)
        {
            // Null and empty strings are both rejected.
            if (string.IsNullOrEmpty(localizedError))
            {
                throw new ArgumentNullException(nameof(localizedError));
            }
            
            this.LocalizedError = localizedError;
        }

        public string LocalizedError { get; }
    }
}

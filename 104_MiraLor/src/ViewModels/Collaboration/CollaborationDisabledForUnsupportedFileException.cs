/*
 * Disabled-collaboration reason that carries its own message, which ShowErrorForReason passes to
 * ShowUnsupportedFileError.
 */
namespace MiraLor.ViewModels.Collaboration
{
    using System;

    public class CollaborationDisabledForUnsupportedFileException : Exception
    {
        /// <summary>
        /// Kept apart from Exception.Message, which the parameterless base constructor leaves at
        /// its default.
        /// </summary>
        private readonly string errorMessage;

        public CollaborationDisabledForUnsupportedFileException(string errorMessage)
        {
            this.errorMessage = errorMessage;
        }

        public string ErrorMessage => this.errorMessage;
    }
}

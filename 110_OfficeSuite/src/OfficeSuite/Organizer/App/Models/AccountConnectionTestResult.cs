namespace OfficeSuite.Organizer.App.Models
{
    /// <summary>
    /// Internal by default, so only this assembly can use it.
    /// </summary>
    class AccountConnectionTestResult
    {
        /// <summary>
        /// If the test was successful
        /// </summary>
        public bool IsSuccessful { get; set; }

        /// <summary>
        /// The error of the test
        /// </summary>
        public string Error { get; set; }
    }
}

/*
 * Carries an ApplicationState value to handlers as an EventArgs payload.
 */
namespace OfficeSuite.Mail.Core {
    using System;
    using Enums;

    public class ApplicationStateChangedEventArgs:EventArgs
    {
        public ApplicationState State { get; set; }
    }

}

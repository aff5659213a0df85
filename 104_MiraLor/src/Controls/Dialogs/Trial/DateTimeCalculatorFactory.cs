/*
 * Builds a DateTimeCalculator whose clock is an OverrideDateTimeProvider holding
 * AppConfiguration.OverrideDateTimeValue when AppConfiguration.OverrideDateTime is set, and a
 * DateTimeProvider otherwise; the choice is made again on each Create call.
 */
using QuareFen;

namespace MiraLor.Controls.Dialogs.Trial
{
    internal class DateTimeCalculatorFactory
    {
        public DateTimeCalculator Create()
        {
            QuareFen.Core.Contracts.Interfaces.IDateTimeProvider dateTimeProvider;
            if (AppConfiguration.OverrideDateTime)
            {
                dateTimeProvider = new OverrideDateTimeProvider(AppConfiguration.OverrideDateTimeValue);
            }
            else
            {
                dateTimeProvider = new DateTimeProvider();
            }

            return new DateTimeCalculator(dateTimeProvider);
        }
    }
} 

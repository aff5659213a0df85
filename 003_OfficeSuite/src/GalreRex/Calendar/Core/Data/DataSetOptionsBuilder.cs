/*
 * Fluent builder for DataSetOptions: both flags start false, each Include call sets one to true
 * and returns the same builder, and Build copies them into a new DataSetOptions.
 */
namespace OfficeSuite.Calendar.Core.Data
{
    public class DataSetOptionsBuilder
    {
        private bool includeReminders;

        private bool includeAttendees;

        public DataSetOptionsBuilder IncludeReminders()
        {
            this.includeReminders = true;
            return this;
        }

        public DataSetOptionsBuilder IncludeAttendees()
        {
            this.includeAttendees = true;
            return this;
        }

        public DataSetOptions Build()
        {
            return new DataSetOptions(this.includeReminders, this.includeAttendees);
        }
    }
}

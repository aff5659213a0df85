/*
 * Pairs a day of the week with a signed offset, given as an int or as an OcurrenceFrequency whose
 * value is the offset (Last gives -1). ToString prints offset;day number, so the second Monday
 * prints 2;1.
 */
using System;

namespace OfficeSuite.Calendar.Domain
{
    public class WeekDay
    {
        private const string WEEKDAYFSTRINGFORMAT = "{0};{1}";
        public WeekDay(DayOfWeek dayOfWeek, int offset)
        {
            Offset = offset;
            DayOfWeek = dayOfWeek;
        }

        public WeekDay(DayOfWeek dayOfWeek,OcurrenceFrequency occurenceFrequence):this(dayOfWeek,(int)occurenceFrequence)
        {
        }

        public int Offset { get; set; }

        public DayOfWeek DayOfWeek { get; }

        public override string ToString()
        {
            return string.Format(WEEKDAYFSTRINGFORMAT,Offset,(int)DayOfWeek);
        }
    }
}

using System;
using System.ComponentModel;
using System.Linq;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Configuration;
using OfficeSuite.Organizer.Common.Data;
using Xunit;

namespace OfficeSuite.Tests.Organizer
{
    public class CommonTypesTests
    {
        [Fact]
        public void SingleColumnCollection_StoresItsValuesAsOneColumnAndReadsThemBack()
        {
            var collection = (SingleColumnIntCollection)"3|1|3";

            Assert.Equal(new[] { 1, 3 }, collection.OrderBy(x => x));
            var copy = new SingleColumnIntCollection { SerializedValue = collection.SerializedValue };
            Assert.Equal(collection.OrderBy(x => x), copy.OrderBy(x => x));
            copy.SerializedValue = "";
            Assert.Empty(copy);
        }

        [Fact]
        public void WeekDayConverter_ReadsBackWhatWeekDayWrites()
        {
            TypeConverter converter = new WeekDayTypeConverter();

            var weekDay = (WeekDay)converter.ConvertFromInvariantString(new WeekDay(DayOfWeek.Monday, -1).ToString());

            Assert.Equal((DayOfWeek.Monday, -1), (weekDay.DayOfWeek, weekDay.Offset));
            Assert.Equal("2;5", converter.ConvertToInvariantString(new WeekDay(DayOfWeek.Friday, 2)));
            Assert.Throws<FormatException>(() => converter.ConvertFromInvariantString("Monday"));
        }

        [Fact]
        public void OccurrenceId_OrdersWithoutTheAccountButEqualsWithIt()
        {
            var mail = new Account(1, "mail");
            var other = new Account(2, "other");
            var first = new OccurrenceId(mail, 5, 0);

            Assert.Equal(0, first.CompareTo(new OccurrenceId(other, 5, 0)));
            Assert.NotEqual(first, new OccurrenceId(other, 5, 0));
            Assert.True(first.CompareTo(new OccurrenceId(mail, 5, 1)) < 0);
            Assert.Equal(first, new OccurrenceId(mail, 5, 0));
        }

        [Fact]
        public void EncryptedSetting_MustHoldText()
        {
            Assert.True(new SettingDefinition<string>("token", "", isEncrypted: true).IsEncrypted);
            Assert.Throws<NotSupportedException>(() => new SettingDefinition<int>("count", 0, isEncrypted: true));
            Assert.False(CalendarAccountSettingsDefinitions.LastSyncDateTimeUTC.UseCloudConfig);
        }
    }
}

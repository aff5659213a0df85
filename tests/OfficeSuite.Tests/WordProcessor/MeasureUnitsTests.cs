using System;
using System.Globalization;
using System.Threading;
using MiraLor;
using Xunit;

namespace OfficeSuite.Tests.WordProcessor
{
    /// <summary>
    /// The measures that the paragraph, tab and page settings read and show (104's MeasureUnitsManager).
    /// </summary>
    public class MeasureUnitsTests
    {
        private static T UnderInvariantCulture<T>(Func<T> read)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                return read();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        private static (bool, float, UnitType) Parse(string text) => UnderInvariantCulture(() =>
        {
            bool parsed = MeasureUnitsManager.Parse(text, out float value, out UnitType unit);
            return (parsed, value, unit);
        });

        [Fact]
        public void ATypedMeasureIsReadWithItsUnitBeforeOrAfterTheNumber()
        {
            Assert.Equal((true, 2.5f, UnitType.Centimeter), Parse(" 2.5 cm "));
            Assert.Equal((true, 1.5f, UnitType.Inch), Parse("1.5\""));
            Assert.Equal((true, 12f, UnitType.Point), Parse("pt 12"));
            Assert.Equal((true, 720f, UnitType.Twips), Parse("720TW"));
        }

        [Fact]
        public void ANumberWithoutAKnownUnitHasNoneAndTextWithoutANumberIsRefused()
        {
            Assert.Equal((true, 3f, UnitType.None), Parse("3"));
            Assert.Equal((true, 3f, UnitType.None), Parse("3 parsecs"));
            Assert.False(Parse("cm").Item1);
            Assert.False(Parse("   ").Item1);
        }

        [Fact]
        public void ConversionsGoThroughInchesAndRoundToTheTargetsStep()
        {
            Assert.Equal(1.27, MeasureUnitsManager.Convert(UnitType.Twips, UnitType.Centimeter, 720d));
            Assert.Equal(567, MeasureUnitsManager.MMToTwips(10));
            Assert.Equal(0.07, MeasureUnitsManager.TwipsToInch(100), 6);
            Assert.Equal(101, MeasureUnitsManager.InchToTwips(MeasureUnitsManager.TwipsToInch(100)));
            Assert.True(MeasureUnitsManager.EqualTwips(100, 113));
            Assert.False(MeasureUnitsManager.EqualTwips(100, 114));
        }
    }
}

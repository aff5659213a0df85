using quarefen.excel;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    public class NumberFormatUIDataTests
    {
        [Fact]
        public unsafe void CopyFromCopiesTheWholeNativeRecordAndSkipsANullDestination()
        {
            var source = new byte[48];
            var destination = new byte[48];
            for (var i = 0; i < source.Length; i++)
            {
                source[i] = (byte)(i + 1);
            }

            fixed (byte* from = source)
            fixed (byte* to = destination)
            {
                NumberFormatUIData.CopyFrom((NumberFormatUIData*)to, (NumberFormatUIData*)from);
                NumberFormatUIData.CopyFrom(null, (NumberFormatUIData*)from);
            }

            Assert.Equal(source, destination);
        }
    }
}

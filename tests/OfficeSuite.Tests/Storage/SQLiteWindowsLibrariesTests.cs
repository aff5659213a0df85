using System;
using System.IO;
using System.Text;
using Xunit;

namespace OfficeSuite.Tests.Storage
{
    public class SQLiteWindowsLibrariesTests
    {
        // On Windows, System.Data.SQLite loads e_sqlite3.dll, whose FTS5 the index stores use, from beside the program: the
        // build puts its x64 build beside every dependant of the library, as beside the tests.
        [Fact]
        public void TheX64SQLiteLibraryIsBesideTheLibrarysDependants()
        {
            var bytes = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "e_sqlite3.dll"));
            var header = BitConverter.ToInt32(bytes, 0x3C);

            Assert.Equal("MZ", Encoding.ASCII.GetString(bytes, 0, 2));
            Assert.Equal("PE\0\0", Encoding.ASCII.GetString(bytes, header, 4));
            Assert.Equal(0x8664, BitConverter.ToUInt16(bytes, header + 4)); // machine: x86-64
            Assert.Equal(0x2000, BitConverter.ToUInt16(bytes, header + 22) & 0x2000); // characteristics: a DLL
            Assert.Equal(0x20b, BitConverter.ToUInt16(bytes, header + 24)); // optional header: PE32+
        }
    }
}

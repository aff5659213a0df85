using OfficeSuite.Contacts.Common;
using Xunit;

namespace OfficeSuite.Tests.Contacts
{
    public class PersonNameTests
    {
        private sealed class Name : IPersonName
        {
            public string Prefix { get; set; }
            public string FirstName { get; set; }
            public string MiddleName { get; set; }
            public string LastName { get; set; }
            public string Suffix { get; set; }
        }

        [Fact]
        public void DisplayName_JoinsTheGivenPartsInOrder()
        {
            Assert.Equal("Dr. Ada King Jr.", new Name { Prefix = "Dr.", FirstName = "Ada", LastName = "King", Suffix = "Jr." }.GenerateDisplayName());
            Assert.Equal("", new Name().GenerateDisplayName());
        }
    }
}

/*
 * Checks the static address helpers in Email_Utilities: validating bare addresses, collecting
 * addresses from a header-style list, and splitting a display string into name, address and
 * domain.
 */
using System.Collections;
using Seldenix;
using Xunit;

namespace ChangeSender.Tests
{
    public class EmailTests
    {
        [Fact]
        public void Addresses_are_validated_parsed_from_header_lists_and_split()
        {
            Assert.True(Email_Utilities.IsValidEmail("anna.b@firm.example"));
            Assert.False(Email_Utilities.IsValidEmail("anna@firm"));
            Assert.False(Email_Utilities.IsValidEmail("\"Anna\" <anna@firm.example>"));
            Assert.False(Email_Utilities.IsValidEmail(""));

            // Commas and semicolons both separate entries. Quoted names are dropped and addresses
            // are lowercased. Entries with no local part, no domain, or a domain ending in a dot
            // are left out.
            ArrayList list = Email_Utilities.Parse_Mailaddresses("\"Anna B\" <Anna@Firm.example>, bob@x.org; -bad@, @no.org, c@d.");
            Assert.Equal(new object[] { "anna@firm.example", "bob@x.org" }, list.ToArray());

            Assert.Equal("anna@firm.example", Email_Utilities.ExtractAddressfromEmailString("\"Anna B\" <Anna@Firm.example>"));
            Assert.Equal("Anna B", Email_Utilities.ExtractDisplaynamefromEmailString("\"Anna B\" <Anna@Firm.example>"));
            Assert.Equal("", Email_Utilities.ExtractDisplaynamefromEmailString("anna@firm.example"));
            Assert.Equal("firm.example", Email_Utilities.ExtractDomain("<anna@firm.example>"));
            // A domain without a dot yields an empty string, matching the rejection of the same
            // address by IsValidEmail.
            Assert.Equal("", Email_Utilities.ExtractDomain("anna@firm"));
        }
    }
}

/*
 * Checks the email validator on four inputs: a well-formed address passes, while an empty string,
 * a domain without a dot and an address with a space fail.
 */
using TelsaRio.Common.Common;
using Xunit;

namespace TelsaRio.Tests
{
    public class InputCheckTests
    {
        [Theory]
        [InlineData("user@example.com", true)]
        [InlineData("", false)]
        [InlineData("user@example", false)]
        [InlineData("user name@example.com", false)]
        public void EmailIsChecked(string email, bool valid)
        {
            Assert.Equal(valid, ValidateInputFields.IsValidEmail(email));
        }
    }
}

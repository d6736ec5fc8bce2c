/*
 * Request carrying the account email and password that IAccountBase requires, plus a token string.
 */
using BratazoCloud.Common.Models.Account;

namespace Bratazo.Common.Api
{
    public class AddExistingRobotToAccountRequest : IAccountBase
    {
        public string Email { get; set; }
        public string AccountPassword { get; set; }

        public string Token { get; set; }
    }
}

/*
 * Email and password pair shared by the request types that carry account credentials.
 */
namespace BratazoCloud.Common.Models.Account
{
    public interface IAccountBase
    {
        string Email { get; set; }

        string AccountPassword { get; set; }
    }
}

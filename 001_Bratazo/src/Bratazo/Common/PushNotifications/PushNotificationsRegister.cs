/*
 * Holds the push registration details, plus account email and password for the request form.
 */
namespace Bratazo.Common.PushNotifications
{
  public class PushNotificationsRegister : IPushNotificationsRegister
  {
    public string Platform { get; set; }
    public string Handle { get; set; }
    public string Language { get; set; }
  }

  public class PushNotificationsRegisterRequest : PushNotificationsRegister, BratazoCloud.Common.Models.Account.IAccountBase
  {
    public string Email { get; set; }
    public string AccountPassword { get; set; }
  }
}

/*
 * Contract for a push registration: a handle with its platform and language strings.
 */
using System;

namespace Bratazo.Common.PushNotifications
{
  public interface IPushNotificationsRegister
  {
    String Handle { get; set; }
    String Platform { get; set; }
    String Language { get; set; }
  }
}

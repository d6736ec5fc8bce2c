using System;

namespace Bratazo.Common.PushNotifications
{
  public static class Platform
  {
    /// <summary>
    /// These values are const so they can be used where only compile-time constants are allowed.
    /// </summary>
    public const String Apple = "apns"; // constant as it is used in dynamic objects
    public const String Gcm = "gcm"; // constant as it is used in dynamic objects
  }
}

/*
 * Data shapes for account traffic. AccountDataResponse maps JSON fields to language and consent
 * preferences. The other classes pair IAccountBase's email and password with a robot list, a new
 * password, robot credentials, or cookie and certificate data.
 */
using System.Collections.Generic;

namespace TelsaRio.Common.Common.Model {
    using BratazoCloud.Common.Models.Robot;
    using Newtonsoft.Json;

    public class AccountDataResponse {
        /// <summary>
        /// AllowNull requires the JSON property to be present, though its value may be null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("language", Required = Newtonsoft.Json.Required.AllowNull)]
        public string Language { get; set; }

        [Newtonsoft.Json.JsonProperty("locale", Required = Newtonsoft.Json.Required.AllowNull)]
        public string Locale { get; set; }

        [Newtonsoft.Json.JsonProperty("acceptPrivacyNote", Required = Newtonsoft.Json.Required.AllowNull)]
        public bool? AcceptPrivacyNoticeV1 { get; set; }

        [Newtonsoft.Json.JsonProperty("acceptPrivacyNote2", Required = Newtonsoft.Json.Required.AllowNull)]
        public bool? AcceptPrivacyNoticeV2 { get; set; }

        /// <summary>
        /// Uses the default requirement, so a missing field simply leaves null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("acceptMail")]
        public bool? AcceptAdvertisingMail { get; set; }
    }

    public class BratazoDataAccountCommObject : IAccountBase {
        public BratazoDataAccountCommObject() {
        }

        /// <summary>
        /// May be null after deserialization; CloudAccount.GetRobots replaces null with an empty
        /// list.
        /// </summary>
        public List<AppUpdateResponseWithID> RobotList { get; set; }

        public string Email { get; set; }
        public string AccountPassword { get; set; }
        public AccountDataResponse AccountData { get; set; }
    }
}
namespace TelsaRio.Common.Common.Model {
  using Newtonsoft.Json;
  using BratazoCloud.Common.Models.Robot;

  public class ChangePasswordComm : IAccountBase {
    public ChangePasswordComm() {
    }

    public string Email { get; set; }
    public string AccountPassword { get; set; }
    public string NewPassword { get; set; }
  }

  /// <summary>
  /// Combines RobotMember's robot credentials with the account's own email and password.
  /// </summary>
  public class AccountWithRobot : RobotMember, IAccountBase {
    public AccountWithRobot() {
    }

    public string RobotName { get; set; }
    public string Email { get; set; }
    public string AccountPassword { get; set; }
  }

  /// <summary>
  /// The signed cookie and certificate travel as base64 strings next to the original cookie.
  /// </summary>
  public class AccountWithRobotAndCookie : AccountWithRobot {
    public AccountWithRobotAndCookie() { }
    public string SignedCookieBase64 { get; set; }
    public string CertificateRawDataBase64 { get; set; }
    public string OriginalCookie { get; set; }
  }
}

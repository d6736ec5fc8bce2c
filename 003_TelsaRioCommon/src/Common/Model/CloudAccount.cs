/*
 * Exposes account state stored in SharedDataManager and keeps consent preferences in sync with the
 * cloud. A change is written locally and flagged as a local change before the cloud call. The flag
 * is cleared only after that call succeeds, so a failure leaves the change pending. Because the
 * constructor subscribes to Cloud.OnPostAsyncSuccess, a later successful post resends the pending
 * preferences and push notification categories, unless a send is under way.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Generic;

using TelsaRio.Common.Common;
using Bratazo.Common;
using TelsaRio.Common.Functionallity;
using Bratazo.Common.Math2d;
using Bratazo.Common.InteractiveMaps;
using TelsaRio.Common.Services;

namespace TelsaRio.Common.Common.Model {
  public class CloudAccount {
    public string Email { get { return SharedDataManager.Instance.Data.Email; } }
    public string Password { get { return SharedDataManager.Instance.Data.AccountPassword; } set { SharedDataManager.Instance.Data.AccountPassword = value; } }
    /// <summary>
    /// Shared by both send methods; lets MaybeSendLocalChanges skip resending while a send is
    /// awaited.
    /// </summary>
    bool IsSending = false;
    public bool AcceptsAdvertisingMail { get { return SharedDataManager.Instance.Data.AcceptAdvertisingMail; } set { SetAcceptAdvertisingMail(value); } }
    public bool AcceptsDataPrivacy { get { return SharedDataManager.Instance.Data.AcceptDataPrivacyV2; } }
    public bool IsDeveloper { get { return SharedDataManager.Instance.Data.IsDeveloper; } }

    public CloudAccount() {
      TelsaRio.Common.Common.Model.Cloud.OnPostAsyncSuccess += MaybeSendLocalChanges;
    }

    public void Login(string email, string password, AccountDataResponse response) {
      SharedDataManager.Instance.Data.Login(email, password);
      // Comparing with true turns a null server value into false.
      SharedDataManager.Instance.Data.AcceptAdvertisingMail = response.AcceptAdvertisingMail == true;
      SharedDataManager.Instance.Data.AcceptDataPrivacyV2 = response.AcceptPrivacyNoticeV2 == true;
    }

    /// <summary>
    /// Clears only the pending flags, so unsent changes are not pushed on a later successful post.
    /// </summary>
    public void Logout() {
      SharedDataManager.Instance.Data.AcceptDataPrivacyLocalChange = false;
      SharedDataManager.Instance.Data.AcceptAdvertisingMailLocalChange = false;
    }

    /// <summary>
    /// Async void, so callers cannot await it; exceptions are logged inside.
    /// </summary>
    async void SetAcceptAdvertisingMail(bool accept) {
      ConsoleEx.WriteLine(string.Format("{0}", accept));
      IsSending = true;
      try {
        SharedDataManager.Instance.Data.AcceptAdvertisingMail = accept;
        SharedDataManager.Instance.Data.AcceptAdvertisingMailLocalChange = true;
        await Cloud.SetAcceptAdvertisingMail(Email, Password, accept);
        // Reached only if the cloud call succeeds; on an exception the flag stays set for
        // MaybeSendLocalChanges.
        SharedDataManager.Instance.Data.AcceptAdvertisingMailLocalChange = false;
      }
      catch (Exception ex) { ConsoleEx.WriteLine(ex); }
      IsSending = false;
    }

    public async void AcceptDataPrivacy() {
      ConsoleEx.WriteLine("");
      IsSending = true;
      try {
        SharedDataManager.Instance.Data.AcceptDataPrivacyV2 = true;
        SharedDataManager.Instance.Data.AcceptDataPrivacyLocalChange = true;
        await Cloud.SetAcceptDataPrivacyV2(Email, Password, true);
        SharedDataManager.Instance.Data.AcceptDataPrivacyLocalChange = false;
      }
      catch (Exception ex) { ConsoleEx.WriteLine(ex); }
      IsSending = false;
    }

    /// <summary>
    /// Overwrites local consent values with the server's, treating null as false; errors are only
    /// logged.
    /// </summary>
    public async void ReadInfo() {
      ConsoleEx.WriteLine("");
      try {
        var result = await Cloud.ReadAccountInfo(Email, Password);
        SharedDataManager.Instance.Data.AcceptAdvertisingMail = result.AcceptAdvertisingMail == true;
        SharedDataManager.Instance.Data.AcceptDataPrivacyV2 = result.AcceptPrivacyNoticeV2 == true;
      }
      catch (Exception ex) { ConsoleEx.WriteLine(ex); }
    }

    /// <summary>
    /// Exceptions from ConnectToAccount propagate to the awaiting caller.
    /// </summary>
    public async Task<List<AppUpdateResponseWithID>> GetRobots() {
      ConsoleEx.WriteLine("");
      var response = await Cloud.ConnectToAccount(Email, Password);
      return response.RobotList ?? new List<AppUpdateResponseWithID>();
    }

    /// <summary>
    /// Runs after every successful cloud post, resending each flagged change.
    /// </summary>
    void MaybeSendLocalChanges(object sender, EventArgs e) {
      ConsoleEx.WriteLine("");
      if (!IsSending) {
        if (SharedDataManager.Instance.Data.AcceptAdvertisingMailLocalChange) { SetAcceptAdvertisingMail(SharedDataManager.Instance.Data.AcceptAdvertisingMail); }
        if (SharedDataManager.Instance.Data.AcceptDataPrivacyLocalChange) { AcceptDataPrivacy(); }
        var pn = SharedDataManager.Instance.Data.PushNotificationCategories;
        if (pn != null && pn.LocalChanges) {
          Cloud.AsyncSetPushNotificationCategories(pn);
        }
      }
    }

  }
}

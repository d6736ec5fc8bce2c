/*
 * Builds help pages for an id from localized strings. The key "ContextHelp_<id>" lists page keys
 * separated by commas, each optionally followed by ":image". Each page's title and body come from
 * derived keys. Whether the help has been shown is stored in SharedDataManager under the id.
 */
using System;
using System.Collections.Generic;
using TelsaRio.Common.Common;
using TelsaRio.Common.Functionallity;

namespace TelsaRio.Common.Common.Model {
  public class HelpPageContent {
    public string Title { get; set; }
    public string Body { get; set; }
    public string ImageName { get; set; }
  }

  public class ContextHelp {
    public string Id { get; set; }
    public string Title { get; private set; }
    public List<HelpPageContent> PageContents { get; private set; }

    public ContextHelp(string id) {
      Id = id;
      PageContents = new List<HelpPageContent>();

      var key = "ContextHelp_" + Id;
      var pageKeys = Language.Get(key);
      // Language.Get returning the key itself counts as missing, which leaves PageContents empty.
      if (pageKeys != key) {
        var pages = pageKeys.Split(',');
        if (pages.Length > 0) {
          for (var i=0; i<pages.Length; i++) {
            var pageContent = new HelpPageContent();
            var page = pages[i].Trim();
            var cindex = page.IndexOf(':');
            // Example: "clean:map1" gives key "clean" and image "map1"; a leading colon (index 0)
            // keeps the whole text as the key.
            if (cindex > 0) {
              pageContent.ImageName = page.Substring(cindex + 1).Trim();
              page = page.Substring(0, cindex).Trim();
            }
            pageContent.Title = Language.Get(string.Format("ContextHelpContent_{0}_Title", page));
            pageContent.Body = Language.Get(string.Format("ContextHelpContent_{0}_Body", page));
            PageContents.Add(pageContent);
          }
        }
      }
    }

    public bool IsShown { get { return SharedDataManager.Instance.Data.IsContextHelpShown(Id); } }

    public void SetShown() {
      SharedDataManager.Instance.Data.SetContextHelpShown(Id);
    }

  }
}

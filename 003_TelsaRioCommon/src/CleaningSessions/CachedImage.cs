/*
 * Holds one map image identified by id and version and downloads it from the cloud with retries.
 * The constructor marks an empty version as invalid and any other as fetching. The parameterless
 * FetchImage builds the request path from the static Width and the handler's flag, then hands it
 * to the overload. The overload buffers the response into memory. It stores the result, marks it
 * fetched and raises the event only if Version did not change during the download.
 */
using TelsaRio.Common.Services;
using System;
using System.IO;
using System.Threading.Tasks;
using Bratazo.Common.Math2d;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using System.Collections.Generic;

namespace TelsaRio.Common.CleaningSessions {
  public class CachedImage {
    public string Id { get; set; }
    public string Version { get; set; }
    public MemoryStream ImageMemStream { get; set; }
    public CachedImageStatus State { get; set; }
    public Matrix2d? WorldToImage { get; set; }
    /// <summary>
    /// Static, so one width is shared by every instance's request query.
    /// </summary>
    public static float Width { get; set; }

    public event Action OnFetchedEvent;
    /// <summary>
    /// Subscribers run on each successful fetch whose version still matches.
    /// </summary>
    public void OnFetched(Action action) {
      OnFetchedEvent += action;
    }

    public CachedImage(string id, string version) {
      ConsoleEx.WriteLine(id + " " + version);
      Id = id;
      Version = version;
      ImageMemStream = null;
      State = string.IsNullOrEmpty(version) 
        ? CachedImageStatus.invalid 
        : CachedImageStatus.fetching;
    }

    public async Task FetchImage() {
      var format = "png";
      // Method 2 is requested only when the handler reports IsLANNEREL.
      var method = CleaningSessionsHandler.Instance.IsLANNEREL ? 2 : 1;
      var requestUri = "image/map/" + format + "/" + Version + "?method=" + method + "&width=" + Width;
      await FetchImage(requestUri);
    }

    public async Task FetchImage(string requestUri) {
      // Snapshot compared after each attempt; if Version changed meanwhile, the download or retry
      // loop is abandoned without touching State.
      var versionCopy = Version;
      // Three attempts, waiting 500, 1000 and then 2000 ms after each failure; State becomes
      // failed after the third.
      var waitingTime = 500;
      var nrOfRetriesLeft = 3;
      while (nrOfRetriesLeft > 0) {
        try {
          var stream = await TelsaRio.Common.Common.Model.Cloud.Client.GetStreamAsync("https://" + CloudConnection.BaseUrlHost + "/" + requestUri);
          var ms = new MemoryStream();
          await stream.CopyToAsync(ms);
          // Rewinds so readers of ImageMemStream start at the first byte.
          ms.Position = 0;

          ConsoleEx.WriteLine("1 --------------------------------------------------------");

          if (versionCopy == Version) {
            ConsoleEx.WriteLine("2 --------------------------------------------------------");

            ImageMemStream = ms;
            State = CachedImageStatus.fetched;
            if (OnFetchedEvent != null)
              OnFetchedEvent();      
          }
          // Leaves the loop after any completed download, even one discarded for a version change.
          break;
        }
        catch (Exception ex) {
          ConsoleEx.WriteLine(ex, requestUri);
          ConsoleEx.LogInCloud(ex, new List<string> { "Fetch map failed", requestUri, $"attempts left: {nrOfRetriesLeft}", "Just a warning", "Don't freak out" } );
          if (versionCopy != Version) break;
          await Task.Delay(waitingTime);
          waitingTime *= 2;
          --nrOfRetriesLeft;
          if (nrOfRetriesLeft == 0) State = CachedImageStatus.failed;
        }
      }
    }
  }
}

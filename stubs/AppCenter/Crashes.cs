// Stand-in of Microsoft.AppCenter (not served by NuGet here): only the members the app calls.
// Crash reports go nowhere; there is no AppCenter service on these machines.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
        }
    }
}

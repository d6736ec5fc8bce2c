/*
 * Support-library fragment that exposes its host activity as T, or null when the host is not a T.
 */
using Android.App;
using Android.Support.V4.App;

namespace TelsaRio.Droid
{
    public class ActivityFragment<T> : Android.Support.V4.App.Fragment where T : Activity
    {
        public T Activity { get { return base.Activity as T; } }
    }
}

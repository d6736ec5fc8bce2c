/*
 * Pages the activity's context help, one HelpFragment per page. Count builds a ContextHelp from
 * activity.contextHelp each time it is read and counts its PageContents. GetItem gives each new
 * fragment its page index and the same help data.
 */
using Android.Support.V4.App;
using TelsaRio.Common.Common.Model;

namespace TelsaRio.Droid
{
    /// <summary>
    /// One HelpFragment per page of the activity's context help.
    /// </summary>
    public class HelpAdapter : FragmentStatePagerAdapter
    {
        private readonly HelpActivity activity;

        public HelpAdapter(HelpActivity activity, FragmentManager fm) : base(fm)
        {
            this.activity = activity;
        }

        public override int Count => new ContextHelp(activity.contextHelp).PageContents.Count;

        public override Fragment GetItem(int position)
        {
            return new HelpFragment(position, activity.contextHelp);
        }
    }
}

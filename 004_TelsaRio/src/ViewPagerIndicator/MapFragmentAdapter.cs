/*
 * Supplies the pager with one MapFragment per cleaning session, reading the session list afresh
 * from the shared handler on every call, so Count and GetItem follow its current contents.
 */
using System;
using System.Collections.Generic;
using TelsaRio.Common.CleaningSessions;
using TelsaRio.Droid;
using Android.OS;

using System.Linq;
using TelsaRio.Common.Common;
using TelsaRio.Common.Functionallity;


namespace ViewPagerIndicator
{
	public class MapFragmentAdapter: Android.Support.V4.App.FragmentStatePagerAdapter
	{
		private List<Bratazo.Common.CleaningSessions.CleaningSession> GetSessions()
		{
		    return CleaningSessionsHandler.Instance.CleaningSessions;
		}
		public MapFragmentAdapter(Android.Support.V4.App.FragmentManager fm):
			base(fm)
		{
		}

		public override int GetItemPosition(Java.Lang.Object @object)
		{
			// PositionNone makes the pager drop and recreate every page whenever the data set is
			// reported changed, instead of keeping cached fragments.
			return PositionNone;
		}

        /// <summary>
        /// override MapFragment 取得MapFragment
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
		public override Android.Support.V4.App.Fragment GetItem(int position)
		{
		    try
		    {
		        // An index past the current end of the list is caught, reported for developer
		        // users, and null is returned.
		        return new MapFragment(GetSessions()[position], this);
            }
            catch (Exception ex)
            {
                if (SharedDataManager.Instance.Data.IsDeveloper)
                    PlatformSpecific.Instance.RayGunClientSendInBackground(ex, new List<string>()
                        {
                            "MapFragmentAdapter"
                        });
                return null;
            }
		}

		public override int Count
		{
			get
			{
				return GetSessions().Count();
			}
		}
	}
}

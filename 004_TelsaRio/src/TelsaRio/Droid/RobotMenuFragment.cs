/*
 * Fragment that only inflates the RobotMenu layout, writing any inflation error to the console
 * before rethrowing it.
 */
using Android.OS;
using Android.Views;
using Android.Support.V4.App;

namespace TelsaRio.Droid
{
    public class RobotMenuFragment : Fragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // attachToRoot is false because the fragment manager adds the returned view to
                // container itself.
                return inflater.Inflate(Resource.Layout.RobotMenu, container, false);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e);
                throw e;
            }
        }
    }
}

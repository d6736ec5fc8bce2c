/*
 * Shows the screen used while no robot is connected. It fetches the account's robots from the
 * cloud and lists each as a button that connects to that robot and restarts the dashboard. OnStart
 * and the reload button both run LoadRobotsFromCloud, which moves the screen through the State
 * values via SetState to show a spinner, a failure panel or the robot list. A
 * wrong-email-or-password error from the cloud logs the user out and opens sign-in instead. Other
 * buttons start onboarding for a new robot or toggle the host dashboard's menu.
 */
using System;
using System.Collections.Generic;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Util;
using Android.Animation;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Text.Style;

using TelsaRio.Common;
using TelsaRio.Common.Functionallity;
using BratazoCloud.Common.Models.Robot;
using Microsoft.AppCenter.Analytics;

namespace TelsaRio.Droid
{
	public class NoRobotConnectedFragment : Android.Support.V4.App.Fragment
	{
		/// <summary>
		/// Each value matches one of the three panels that SetState makes visible.
		/// </summary>
		enum State
		{
			Retrieving,
			Failed,
			Completed
		};

		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			View layout = inflater.Inflate(Resource.Layout.NoRobotConnectedFragment, container, false);

			Typeface fontRegular = Activity.Assets.GetFontRegular();
			Typeface fontSemiBold = Activity.Assets.GetFontSemiBold();
			Typeface fontFontLight = Activity.Assets.GetFontLight();

			Button connect_a_robot = layout.FindViewById<Button>(Resource.Id.newrobot);
            
			connect_a_robot.Typeface = fontSemiBold;

            layout.FindViewById<TextView>(Resource.Id.lb_카).Typeface = fontSemiBold;
            layout.FindViewById<TextView>(Resource.Id.lb_obot).Typeface = fontFontLight;
            layout.FindViewById<TextView>(Resource.Id.lb_onnect).Typeface = fontFontLight;
            
            var reload = layout.FindViewById<Button>(Resource.Id.btnreload);
            reload.Typeface = fontFontLight;
            reload.Click += (sender, e) => {
                Analytics.TrackEvent("Load robots again");
                LoadRobotsFromCloud();
            };
            
			connect_a_robot.Click += (sender, e) =>
			{
                Analytics.TrackEvent("Setup new robot");
                //No robots registered on the cloud account, so we need to register a robot
                Intent myintent = new Intent(Activity, typeof(Onb_0_OnBoardingActivity));
				Activity.StartActivity(myintent);
			};

			ImageView robotListmenu = layout.FindViewById<ImageView>(Resource.Id.robotmenu);
			robotListmenu.Click += (sender, e) =>
			{
				// The cast yields null when the fragment is hosted by another activity, and the
				// null-conditional call then does nothing.
				DashboardMainActivity parent = Activity as DashboardMainActivity;
				parent?.Toggle();
			};

			return layout;
		}

        public override void OnStart()
        {
            base.OnStart();


            // Runs on every start, so returning to this screen refreshes the list.
            LoadRobotsFromCloud();
        }

        /// <summary>
        /// Callers cannot await this method, so the catches below are where failures inside the try
        /// end up.
        /// </summary>
        private async void LoadRobotsFromCloud()
        {
            //Retrieve the robots we have to connect to
            SetState(State.Retrieving);
            try
            {
                // If the fragment's view or activity is gone when the await resumes, the lookups
                // below throw. The general catch then calls SetState(Failed), which returns early
                // when View is null.
                var data = await Common.Common.Model.Cloud.Account.GetRobots();

                Typeface fontSemiBold = Activity.Assets.GetFontSemiBold();

                var linearLayout = View.FindViewById<LinearLayout>(Resource.Id.robotsLayout);

                // Clears buttons from a previous load, so reloading does not duplicate entries.
                linearLayout.RemoveAllViews();

                for (int x = 0; x < data.Count; x++)
                {

                    // Declared inside the loop, so each click handler captures its own robot
                    // rather than the last one.
                    var robot = data[x];

                    Button btn = new Button(this.Context);
                    btn.SetText(robot.RobotName, TextView.BufferType.Normal);
                    btn.Typeface = fontSemiBold;

                    // Sizes are in dp converted by density: at a density of 3.0 each button is 180
                    // px high with a 60 px gap below it.
                    float px = this.Context.Resources.DisplayMetrics.Density;
                    int height = (int)(px * 60);
                    LinearLayout.LayoutParams lp2 = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, height);
                    lp2.SetMargins(0, 0, 0, (int)(20 * px));
                    btn.LayoutParameters = lp2;
                    btn.SetTextSize(ComplexUnitType.Dip, 22);
                    // Descriptions follow list position, so the first robot's button is robot_0.
                    btn.ContentDescription = "robot_" + x.ToString();
                    btn.SetAllCaps(false);
                    btn.SetBackgroundResource(Resource.Drawable.rounded_white);
                    btn.SetTextColor(this.Context.Resources.GetColor(Resource.Color.TextColorOrange));

                    linearLayout.AddView(btn);

                    btn.Click += (sender, e) =>
                    {
                        Analytics.TrackEvent("Switch to robot ", new Dictionary<string, string>() { { "Robotname", robot.RobotName } });
                        // Connects first, then restarts the dashboard. NewTask with ClearTask
                        // drops every activity in the task, so the dashboard becomes the only one
                        // and back does not return here.
                        RobotManager.Instance.ConnectToRobot(robot.RobotID, robot);

                        Intent intent = new Intent(Android.App.Application.Context, typeof(DashboardMainActivity));
                        intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                        StartActivity(intent);
                    };
                }

                SetState(State.Completed);
            }
            catch (Common.Common.Model.Cloud.GlobalMessageException exception) when (exception.GMessage == Common.Common.Model.GMessage.WrongEmailOrPassword)
            {
                // Only the wrong-email-or-password error reaches this block. When
                // UiHelper.IsActive returns false nothing happens, so the screen stays in the
                // Retrieving state.
                if (UiHelper.IsActive(this))
                {
                    SharedDataManager.Instance.Data.Logout();

                    // no access to api so user has to be signed-in again
                    var intent = new Intent(Activity, typeof(CreateSignInActivity));
                    Activity.StartActivity(intent);
                    // Finishing the host removes it from the back stack, so pressing back from
                    // sign-in does not return to the logged-out screen.
                    Activity.Finish();
                }
            }
            catch(Exception e)
            {
                Console.WriteLine(e);
                // Any other failure shows the failed panel, from which the reload button runs the
                // load again.
                SetState(State.Failed);
            }
        }
        
		/// <summary>
		/// Shows one of the spinner, failure and robot panels and hides the other two.
		/// </summary>
		void SetState(State state)
		{
            //Not ready, skip this
            if (View == null)
            {
                // Before OnCreateView has produced a view, or after it is destroyed, the call
                // changes nothing.
                return;
            }

            try {
    			switch(state)
    			{
    				case State.Retrieving:
    					View.FindViewById(Resource.Id.spinnerLayout).Visibility = ViewStates.Visible;
    					View.FindViewById(Resource.Id.failedLayout).Visibility = ViewStates.Gone;
    					View.FindViewById(Resource.Id.robotsLayout).Visibility = ViewStates.Gone;
    					break;
    				
    				case State.Failed:
    					View.FindViewById(Resource.Id.spinnerLayout).Visibility = ViewStates.Gone;
    					View.FindViewById(Resource.Id.failedLayout).Visibility = ViewStates.Visible;
    					View.FindViewById(Resource.Id.robotsLayout).Visibility = ViewStates.Gone;
    					break;
    				
    				case State.Completed:
    					View.FindViewById(Resource.Id.spinnerLayout).Visibility = ViewStates.Gone;
    					View.FindViewById(Resource.Id.failedLayout).Visibility = ViewStates.Gone;
    					View.FindViewById(Resource.Id.robotsLayout).Visibility = ViewStates.Visible;
    					break;
    			}
            } catch (Exception e)
            {
                Console.WriteLine(e);
                Common.Common.PlatformSpecific.Instance.RayGunClientSendInBackground(e, new List<string>() { "set-state" });
                // Logs the exception and reports it in the background, then rethrows it so the
                // caller's own handling still runs.
                throw;
            }
            
		}
		
	}
}

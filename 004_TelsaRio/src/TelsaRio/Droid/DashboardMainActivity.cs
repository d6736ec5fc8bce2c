/*
 * Hosts the dashboard as a sliding-menu activity, with a left menu fragment behind the content and
 * a middle frame that switches between a states fragment and a no-robot fragment as the robot
 * manager's connection property changes. Subscriptions to the connection and unauthorized
 * properties are made in OnResume and disposed in OnPause, so updates only act while the activity
 * is in the foreground. Results from child activities can trigger a logout or bring the states
 * view to the front, and an unauthorized flag sends the user back to the sign-in screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Widget;
using TelsaRio.Common.Functionallity;
using SlidingMenuSharp;
using SlidingMenuSharp.App;
using System.Collections.Generic;
using System;
using TelsaRio.Common.Common.Model;

namespace TelsaRio.Droid
{
	[Activity(Label = "DashboardMainActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/Theme.AppCompat.Light")]
	public class DashboardMainActivity : SlidingFragmentActivity
	{
        public const bool NEWDASHBOARD = false;
        /// <summary>
        /// Results that come back with this request code are ignored by OnActivityResult.
        /// </summary>
        public const int MESSAGECODE = 100;

        /// <summary>
        /// Holds the OnResume subscriptions; OnPause disposes and clears them, so resuming again
        /// does not stack duplicate handlers.
        /// </summary>
        private List<IDisposable> bindings = new List<IDisposable>();


        private int magnifymap = 0; 
		private bool isRunning;
		/// <summary>
		/// False on the first OnResume, which only sets it to true. A later resume then opens
		/// MessageActivity if SharedState.ShowMessages is set, and resets it to false.
		/// </summary>
		private bool showMessage;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Menu settings
			SlidingMenu.ShadowWidthRes = (Resource.Dimension.shadow_width);
			SlidingMenu.BehindOffsetRes = (Resource.Dimension.actionbar_home_width);
			SlidingMenu.ShadowDrawableRes = (Resource.Drawable.slidingmenu_shadow);
			SlidingMenu.FadeDegree = 0.25f;
			// With TouchMode.None, swiping the content does not open the menu.
			SlidingMenu.TouchModeAbove = TouchMode.None;
			SlidingMenu.Mode = MenuMode.Left;

			SetContentView(Resource.Layout.dashboard_main);

			// set the Behind View
			SetBehindContentView(Resource.Layout.dashboard_left_menu_main);

			// add a fragment to the behind view
			SupportFragmentManager.BeginTransaction().Replace(Resource.Id.dashboard_left_menu_frame, new DashboardLeftMenuFragment()).Commit();
		}

		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			if (requestCode != MESSAGECODE && (int)resultCode == (int)Result.Ok)
			{
				// Logout is checked first and returns, so it takes precedence over OpenMiddle.
				if (data.GetBooleanExtra("Logout", false))
				{
					Logout();
					return;
				}

				if (data.GetBooleanExtra("OpenMiddle", false))
				{
					ShowContent();

					// The fragment is replaced only when the middle frame does not already hold a
					// states fragment, which avoids rebuilding it.
					if (SupportFragmentManager.FindFragmentById(Resource.Id.dashboard_middle_frame) is DashboardStatesFragment == false)
					{
						ShowStates();
					}
				}
			}
		}


        /// <summary>
        /// Waits for the shared logout behind a loading indicator, then returns to sign-in and
        /// finishes this activity.
        /// </summary>
        async void Logout()
        {
            using (AlertMessage.ShowLoadingDisposable(this))
            {
                await SharedDataManager.LogoutAsync();
            }

            var intent = new Intent(this, typeof(CreateSignInActivity));
            StartActivity(intent);

            Finish();
        }

		void UpdateIsConnected(bool connected)
		{
			if (connected && SupportFragmentManager.FindFragmentById(Resource.Id.dashboard_middle_frame) is DashboardStatesFragment == false)
			{
				ShowStates();
			}

			// On disconnect, the menu mode is reset to Left and the middle frame shows the
			// no-robot fragment.
			if (!connected)
			{
				SlidingMenu.Mode = MenuMode.Left;
				ShowNoRobotConnected();
			}
		}

		public void ShowStates()
		{
			SupportFragmentManager.BeginTransaction().Replace(Resource.Id.dashboard_middle_frame, new DashboardStatesFragment()).Commit();
		}

		private void ShowNoRobotConnected()
		{
			SupportFragmentManager.BeginTransaction().Replace(Resource.Id.dashboard_middle_frame, new NoRobotConnectedFragment()).Commit();
		}

		protected override void OnResume()
		{
			base.OnResume();

			isRunning = true;

			bindings.Add(RobotManager.Instance.Scope.Subscribe().ToProperty(context => context.IsConnected).OnUpdate(UpdateIsConnected));
			bindings.Add(RobotManager.Instance.Scope.Subscribe().ToProperty(context => context.UnAuthorized).OnUpdate(HandleOnUnAuthorized));

			if (showMessage)
			{
				if (SharedState.ShowMessages)
				{
					var intent = new Intent(this, typeof(MessageActivity));
					StartActivityForResult(intent, 0);

					showMessage = false;
				}
			}
			else
			{
				showMessage = true;
			}
		}

		void HandleOnUnAuthorized(bool isUnAuthorized)
		{
			// isRunning is false after OnPause, so an unauthorized update only navigates while the
			// activity is in the foreground.
			if (isUnAuthorized && isRunning)
			{
				var intent = new Intent(this, typeof(CreateSignInActivity));
				StartActivity(intent);

				Finish();
			}
		}

		protected override void OnPause()
		{
            base.OnPause();

			isRunning = false;

			// Disposing each binding ends its subscription before the list is cleared for the next
			// OnResume.
			foreach (var item in bindings)
			{
				item.Dispose();
			}
			bindings.Clear();
        }        
    }
}

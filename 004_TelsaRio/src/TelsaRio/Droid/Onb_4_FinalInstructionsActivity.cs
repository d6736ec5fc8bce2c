/*
 * Final onboarding step: shows the robot's name, tracks analytics events, and loops an instruction
 * video from the app's assets. The player loops while keepplay is true: each Completion starts it
 * again. SurfaceDestroyed clears keepplay and stops the player, and OnDestroy releases it.
 * Continue marks the app as coming from onboarding and leaves setup. Back is disabled on this
 * screen.
 */
using System;
using System.Timers;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter.Analytics;
using TelsaRio.Common.Functionallity;

namespace TelsaRio.Droid
{
	[Activity(Label = "3Dvision", Theme = "@style/BratazoOnboardingTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class Onb_4_FinalInstructionsActivity : OnboardingBaseActivity, MediaPlayer.IOnPreparedListener, ISurfaceHolderCallback
	{
		string robotName;
		VideoView videoView;
        MediaPlayer player;
        /// <summary>
        /// True while the video should restart on completion; SurfaceDestroyed sets it false.
        /// </summary>
        bool keepplay;
        
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// The name comes from the intent extra under the ROBOT_NAME key.
			this.robotName = this.Intent.GetStringExtra(ROBOT_NAME);

			ShowGreatScreen();
		}

		/// <summary>
		/// Empty so that Back does nothing here; the user leaves only through Continue.
		/// </summary>
		public override void OnBackPressed()
		{
			
		}

		void ShowGreatScreen()
		{
			Analytics.TrackEvent("Onboarding:Step9 Great");
			SetContentView(Resource.Layout.OnboardingGreatScreen);

			var tvRobotName = this.FindViewById<TextView>(Resource.Id.tvRobotName);
			tvRobotName.Text = this.robotName;

			var btnContinue = this.FindViewById<Button>(Resource.Id.btnContinue);
			btnContinue.Click += (sender, e) =>
			{
				ShowGettingStartedScreen();
			};

            // Marks step 9 in the onboarding step line.
            OnBoardingHelper.ShowStepline(this, 9);

			UiHelper.ConfigureGUI(this, this.FindViewById<ViewGroup>(Resource.Id.topLayout));
            string fullPath = "videofiles/turnbackrobot.mp4";

            Android.Util.DisplayMetrics metrics = Resources.DisplayMetrics;
            // Screens under 1200 pixels tall use the smaller video view; taller ones use the big
            // one. Only the chosen view is made visible.
            if (Resources.DisplayMetrics.HeightPixels < 1200)
            {
                videoView = FindViewById<VideoView>(Resource.Id.videov);
                videoView.Visibility = ViewStates.Visible;
            }
            else
            {
                videoView = FindViewById<VideoView>(Resource.Id.videoBig);
                videoView.Visibility = ViewStates.Visible;
            }

            play(fullPath);

            Analytics.TrackEvent("Onboarding: Finish");
        }

        void ShowGettingStartedScreen()
		{
			SharedState.FromOnBoarding = true;
			QuitSetup();
		}
        private void play(string fullPath)
        {
            var holder = videoView.Holder;
            holder.SetType(SurfaceType.Gpu);
            holder.AddCallback(this);
            // Each call creates a new player and registers this activity as the surface callback
            // for the chosen view.
            player = new MediaPlayer();



            AssetFileDescriptor descriptor = Assets.OpenFd(fullPath);
            if (descriptor != null)
            {
                player.SetDataSource(descriptor.FileDescriptor, descriptor.StartOffset, descriptor.Length);

                // Set before the handler is attached and playback starts, so the first completion
                // restarts the video.
                keepplay = true;
                player.Completion += (sender, args) =>
                {
                    if (player != null)
                    {
                        if (keepplay)
                        {
                            player.Start();
                        }
                        else
                        {
                            // Reached only after SurfaceDestroyed cleared keepplay; a player that
                            // is no longer playing is released.
                            if (!player.IsPlaying)
                            {
                                player.Release();
                                player = null;
                            }

                        }

                    }

                };
                try
                {

                    GC.Collect();
                    // Prepare is synchronous, so Start can follow it directly without waiting for
                    // OnPrepared.
                    player.Prepare();
                    player.Start();

                }


                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                    // Besides the console log, the exception is sent in the background with the
                    // "play-video" tag.
                    TelsaRio.Common.Common.PlatformSpecific.Instance.RayGunClientSendInBackground(exception, new System.Collections.Generic.List<string> { "play-video" });
                }
            }

        }

        /// <summary>
        /// Preparation happens synchronously in play, so nothing happens here.
        /// </summary>
        public void OnPrepared(MediaPlayer mp)
        {

        }
        public void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int width, int height)
        {

        }

        public void SurfaceCreated(ISurfaceHolder holder)
        {
            // Connects the new surface to the player, which play has already created and started.
            player.SetDisplay(holder);

        }

        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            if (player != null)
            {
                // Cleared first so that the stop does not restart the loop; the player is kept
                // until OnDestroy.
                keepplay = false;
                player.Stop();
            }
        }

        protected override void OnDestroy()
        {
            // Stop raises no Completion, so the stopped player is released here.
            player?.Release();
            player = null;
            base.OnDestroy();
        }


    }
}

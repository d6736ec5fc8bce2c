using System;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;
using TelsaRio.Common.Functionallity;

namespace TelsaRio.Droid.Controllers.LeftMenu
{
	[Activity(Label = "@string/Maintenance", ScreenOrientation = (ScreenOrientation.FullUser), Theme = "@style/BratazoUtilityTheme")]
	public class VideoviewerActivity : ActivityWithBackbutton, MediaPlayer.IOnPreparedListener, ISurfaceHolderCallback
	{
		VideoView videoView;
		/// <summary>
		/// To keep the correct position while videoplaying
		/// </summary>
		public static int currentPos;
		/// <summary>
		/// Video
		/// </summary>
		MediaPlayer player;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.videoviewer);
			UiHelper.ConfigureGUI(this, this.FindViewById<ViewGroup>(Resource.Id.topLayout));

			if (Resources.DisplayMetrics.HeightPixels < 1200)
			{
				videoView = FindViewById<VideoView>(Resource.Id.video);
				videoView.Visibility = ViewStates.Visible;
			}
			else
			{
				videoView = FindViewById<VideoView>(Resource.Id.videobig);
				videoView.Visibility = ViewStates.Visible;
			}
			string fullPath = "videofiles/maintenance.mp4";

			play(fullPath);
		}

		/// <summary>
		/// Video Player
		/// </summary>
		/// <param name="fullPath"></param>
		void play(string fullPath)
		{
			var holder = videoView.Holder;
			holder.SetType(SurfaceType.Gpu);
			holder.AddCallback(this);

			player = new MediaPlayer();
			AssetFileDescriptor descriptor = Assets.OpenFd(fullPath);
			if (descriptor != null)
			{
				player.SetDataSource(descriptor.FileDescriptor, descriptor.StartOffset, descriptor.Length);
				// Handler is being launched when video is finished playing
				player.Completion += (sender, args) =>
				{
					if (player != null)
					{
						// Stores the end position; when playback has stopped, Duration is saved so
						// a reopened viewer seeks to the end.
						currentPos = player.CurrentPosition;
						if (!player.IsPlaying)
						{
							currentPos = player.Duration;
							player.Release();
							player = null;
						}
					}
				};
				try
				{
					player.Prepare();
					// Resumes at the saved position; zero on first launch starts from the
					// beginning.
					player.SeekTo(currentPos);
					player.Start();

				}
				catch (Exception e)
				{
					Console.WriteLine(e);
				}
			}

		}
  

		public void OnPrepared(MediaPlayer mp)
		{
			
		}

		public void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int width, int height)
		{

		}
		/// <summary>
		/// SurfaceHolder is being called while playing video inside videoview. SurfaceHolder has got an instance of its parent in its context
		/// </summary>
		/// <param name="holder"></param>
		public void SurfaceCreated(ISurfaceHolder holder)
		{
			// A previous surface teardown, or the end of the video, released the player; it plays
			// again from the saved position.
			if (player == null)
			{
				play("videofiles/maintenance.mp4");
			}
			if (player != null)
			{
				player.SetDisplay(holder);
			}
        }

		public void SurfaceDestroyed(ISurfaceHolder holder)
		{
			if (player != null)
			{
				// The position is saved before release so the next play call can seek back to it.
				currentPos = player.CurrentPosition;
				player.Stop();
				player.Release();
				player = null;
			}
		}
	}


}

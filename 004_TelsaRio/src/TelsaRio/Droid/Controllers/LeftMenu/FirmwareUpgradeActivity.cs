/*
 * Shows firmware-update information and offers two actions: opening the app's store page and
 * asking the cloud to update the robot's firmware. OnCreate sets up the collapsing toolbar and the
 * two button handlers once. OnResume then calls renderActivity, which queries
 * IsFirmwareUpdateAvailable2 and shows a section for the compatible firmware, for the
 * non-compatible firmware, or the "latest" layout when neither exists. A successful update request
 * shows a confirmation, then restarts at the dashboard with the back stack cleared. Failures in
 * either async path are shown with AlertMessage.ShowError.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Linq;
using TelsaRio.Common.Common;
using TelsaRio.Common.Functionallity;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;


namespace TelsaRio.Droid.Controllers.LeftMenu
{
	[Activity(Label = "FirmwareUpgradeActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/BratazoAppCompat")]
	public class FirmwareUpgradeActivity : AppCompatActivity	{
		/// <summary>
		/// Content of the activity
		/// </summary>
		/// <param name="savedInstanceState">Part of the standard Android-architecture. Ignore it</param>
		protected override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);
			
			this.SetContentView(Resource.Layout.firmware_update);
            var mytank = this.FindViewById<ImageView>(Resource.Id.ivCriTank);
            // Invisible hides the tank image on tablets but keeps its space in the layout.
            if(Util.IsTablet(this))
            {
                mytank.Visibility = ViewStates.Invisible;
            }
            UiHelper.ConfigureGUI(this, (ViewGroup)this.FindViewById(Resource.Id.topLayout));
			var collapseToolbar = this.FindViewById<CollapsingToolbarLayout>(Resource.Id.collapsetoolbar);
			var toolbar = this.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
			SetSupportActionBar(toolbar);
			
			// These make the Home (up) item appear; OnOptionsItemSelected handles it.
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SupportActionBar.SetHomeButtonEnabled(true);
			collapseToolbar.SetTitle(TelsaRio.Common.Common.Language.Get("TitleSoftwareUpgrade"));
			collapseToolbar.SetExpandedTitleTextAppearance(Resource.Style.ExpandedText);

			this.FindViewById(Resource.Id.btnUpgrade).Click += (sender, e)=>
			{
				string marketLink;
				// The store link depends on the Brand string resource, so each build flavor opens
				// its own listing.
				if(string.Equals(GetString(Resource.String.Brand), "AEG"))
					marketLink = "market://details?id=com.example.robotapp.brandb";
				else
					marketLink = "market://details?id=com.example.robotapp";
				var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(marketLink));
				// NewTask lets the store app start as its own task.
				intent.SetFlags(ActivityFlags.NewTask);
				this.StartActivity(intent);
			};

			this.FindViewById(Resource.Id.btnUpdate).Click += async (sender, e)=>
			{
				try
				{
					// Disposing the loading indicator closes it before the confirmation or error
					// alert appears, even when UpdateFirmware throws.
					using (AlertMessage.ShowLoadingDisposable(this))
					{
						await TelsaRio.Common.Common.Model.Cloud.UpdateFirmware();
					}

					AlertMessage.Show(this, Resource.String.FirmwareUpdateQueuedTitle, Resource.String.FirmwareUpdateQueuedDescription, () =>
					{
						var intent = new Intent(this, typeof(DashboardMainActivity));
						// ClearTask with NewTask starts the dashboard in a fresh task, so Back
						// cannot return to this screen after the update is queued.
						intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.ClearTask);
						StartActivity(intent);
						this.Finish();
					});
				}
				catch(Exception ex)
				{
					AlertMessage.ShowError(this, ex);
				}
			};
		}
        /// <summary>
        /// Declared async void, so its caller cannot await it or catch its errors; every failure is
        /// handled in the catch below. The response replaces the default object only if the call
        /// succeeds.
        /// </summary>
        async void renderActivity()
        {
            var _response = new Bratazo.Common.Api.IsFirmwareUpdateAvailable2Response();
            var layoutHasLatest = FindViewById<LinearLayout>(Resource.Id.layoutLatest);
            var tvSpecialText = FindViewById<TextView>(Resource.Id.tvSpecialText);
            var layoutCompFirmware = FindViewById<LinearLayout>(Resource.Id.LayoutFirmwareCompatible);
            var tvCompVersion = FindViewById<TextView>(Resource.Id.tvCompFirmwareVersion);
            var tvCompChanges = FindViewById<TextView>(Resource.Id.tvCompFirmwareChanges);
            var layoutNonCompFirmware = FindViewById<LinearLayout>(Resource.Id.LayoutFirmwareNonCompatible);
            var tvNonCompVersion = FindViewById<TextView>(Resource.Id.tvNonCompFirmwareVersion);
            var tvNonCompChanges = FindViewById<TextView>(Resource.Id.tvNonCompFirmwareChanges);


            try
            {
                _response = await TelsaRio.Common.Common.Model.Cloud.IsFirmwareUpdateAvailable2();

                // A section is only switched to Visible here, never hidden, so its starting
                // visibility comes from the layout.
                if (_response.CompatibleFirmware != null)
                {
                    string stext = TelsaRio.Common.Common.Model.Cloud.GetSpecialFirmwareUpgradeText();
                    if (string.IsNullOrEmpty(stext))
                    {
                        tvSpecialText.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        tvSpecialText.Visibility = ViewStates.Visible;
                        tvSpecialText.Text = stext;
                    }
                    var tvWantToUpdate = FindViewById<TextView>(Resource.Id.tvLook);
                    tvWantToUpdate.Text = RobotManagerExtensions.LocalizedDoYouWantToUpdateText(RobotManager.Instance);

                    var tvBreackingChangesLink = FindViewById<TextView>(Resource.Id.tvBreackingChangesLink);
                    // The breaking-changes link appears only when the compatible firmware has
                    // release notes.
                    if (_response.CompatibleFirmware.ReleaseNotes.Any())
                    {
                        tvBreackingChangesLink.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        tvBreackingChangesLink.Visibility = ViewStates.Gone;
                    }
                    layoutCompFirmware.Visibility = ViewStates.Visible;
                    tvCompVersion.Text = _response.CompatibleFirmware.Version;
                    // Notes are sorted by CategoryId ascending, then by Version descending, and
                    // shown one bulleted line each. For example, (cat 1, v2), (cat 1, v3), (cat 0,
                    // v1) become the lines for cat 0 v1, cat 1 v3, cat 1 v2.
                    tvCompChanges.Text = String.Join("\n",
                            from rn in _response.CompatibleFirmware.ReleaseNotes orderby rn.CategoryId, rn.Version descending select "• " + rn.Description);
                }

                if (_response.NonCompatibleFirmware != null) {
                    layoutNonCompFirmware.Visibility = ViewStates.Visible;
                    tvNonCompVersion.Text = _response.NonCompatibleFirmware.Version;
                    tvNonCompChanges.Text = String.Join("\n",
                            from rn in _response.NonCompatibleFirmware.ReleaseNotes orderby rn.CategoryId, rn.Version descending select "• " + rn.Description);
                }
                // The "latest" layout appears only when neither firmware is offered, and both
                // firmware sections are hidden.
                if (_response.CompatibleFirmware == null && _response.NonCompatibleFirmware == null){
                    layoutHasLatest.Visibility = ViewStates.Visible;
                    layoutCompFirmware.Visibility = ViewStates.Gone;
                    layoutNonCompFirmware.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                AlertMessage.ShowError(this, ex);
            }
        }
        /// <summary>
        /// Standardmethod
        /// </summary>
        protected override void OnResume() {
            base.OnResume();
            // Running on every resume refreshes the offer after the user returns from the store or
            // elsewhere.
            renderActivity();
        }
        /// <summary>
        /// Sets The back button
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override bool OnOptionsItemSelected(IMenuItem item){
            // Home is the toolbar's up arrow; finishing returns to the previous activity.
            if (item.ItemId == Android.Resource.Id.Home) {
                this.Finish();
                return true;
            }
            else
                return base.OnOptionsItemSelected(item);
        }

	}
}

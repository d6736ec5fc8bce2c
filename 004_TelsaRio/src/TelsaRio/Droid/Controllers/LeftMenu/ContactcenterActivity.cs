/*
 * Builds the contact-center screen at run time from MainmenuHelper.GetCustomerCenter(). For each
 * center it adds a country heading and one tappable line per phone number; a tap opens the dialer
 * prefilled with that number. Each created view gets a sequential Id from a shared counter, and a
 * padded empty view closes the list.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using TelsaRio.Common.Common;

namespace TelsaRio.Droid.Controllers.LeftMenu
{
	[Activity(Label = "@string/Contactcenter", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/BratazoUtilityTheme")]
	public class ContactcenterActivity : ActivityWithBackbutton	{

        /// <summary>
        /// Returns the region's native name. RegionInfo throws ArgumentException for a code it does
        /// not recognize.
        /// </summary>
        string GetCountryName(string countryCode)
        {
            return new RegionInfo(countryCode).NativeName;
        }

        /// <summary>
        /// ActionDial only opens the dialer with the number filled in; the user still has to place
        /// the call.
        /// </summary>
        void PhoneClick(object sender, EventArgs e, string number)
		{
            var uri = Android.Net.Uri.Parse("tel:" + number);
            var intent = new Intent(Intent.ActionDial);
            intent.SetData(uri);
            StartActivity(intent);
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.contactcenter);
			UiHelper.ConfigureGUI(this, this.FindViewById<ViewGroup>(Resource.Id.topLayout));

			var layout = FindViewById<LinearLayout>(Resource.Id.ccIncludeLayout);

            var customerCenters = MainmenuHelper.GetCustomerCenter();

            // Ids start at 1 and go up by one per created view. For example, one center with a
            // country and two numbers uses ids 1, 2, 3, and the closing view gets 4.
            int count = 1;

            Color contactColor = this.Resources.GetColor(Resource.Color.txt_grey_header);
            Color cloudLayoutBackground = this.Resources.GetColor(Resource.Color.line_intro);

			foreach (var customerCenter in customerCenters)
            {
                TextView tvCountry = new TextView(this);
                tvCountry.Id = count++;
                tvCountry.SetTextColor(contactColor);
                tvCountry.Typeface = FontHelper.GetFontSemiBold(this.Assets);
                tvCountry.SetTextSize(Android.Util.ComplexUnitType.Sp, 16f);
                tvCountry.SetPadding(40,30,20,10);
                tvCountry.Text = customerCenter.Country;
                layout.AddView(tvCountry);

                // A center with an empty or blank country gets a one-pixel divider line in place
                // of a readable heading.
                if (String.IsNullOrWhiteSpace(customerCenter.Country))
                {
                    LinearLayout llFloatingLine = new LinearLayout(this);
                    llFloatingLine.Id = count++;
                    llFloatingLine.SetPadding(40, 0, 20,0);
                    llFloatingLine.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);

                    layout.AddView(llFloatingLine);

                    View vLine = new View(this);
                    vLine.Id = count++;
                    vLine.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.FillParent, 1);
                    vLine.SetBackgroundColor(cloudLayoutBackground);
                    llFloatingLine.AddView(vLine);
                }

                foreach (var number in customerCenter.Numbers)
                {

                    TextView tvPhone = new TextView(this);
                    tvPhone.Id = count++;
                    tvPhone.SetPadding(40, 10, 20, 10);
                    tvPhone.Text = number.Title;
                    tvPhone.SetTextColor(contactColor);
                    tvPhone.Typeface = FontHelper.GetFontRegular(this.Assets);
                    tvPhone.SetTextSize(Android.Util.ComplexUnitType.Sp, 16f);
                    // Each foreach iteration captures its own number, so every line dials its own
                    // entry.
                    tvPhone.Click += (s, e) =>
                    {
                        this.PhoneClick(s, e, number.Number);
                    };
                    layout.AddView(tvPhone);
                }


            }

            // It reuses the current counter without incrementing it, since nothing is created
            // afterwards. Its padding adds space below the last entry.
            TextView tvLowestView = new TextView(this);
            tvLowestView.Id = count;
            tvLowestView.SetPadding(20, 10, 20, 10);
            layout.AddView(tvLowestView);

        }
    }
}

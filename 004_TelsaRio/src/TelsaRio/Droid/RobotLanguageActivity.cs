/*
 * Lists the languages offered by the cloud service and sets the chosen one as the robot's
 * language. OnCreate loads the list asynchronously into a LanguageAdapter given the robot's
 * current language; a tap sends only the language code, leaving eco mode and mute null, and closes
 * the page once the call completes.
 */
using System;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using TelsaRio.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;

namespace TelsaRio.Droid
{
    [Activity(Label = "@string/PickRobotLanguage", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/BratazoUtilityTheme")]
    public class RobotLanguageActivity : ActivityWithBackbutton
    {
        private AvailableLanguage[] availableLanguagesdata;
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.RobotLanguage);

            var faceRegular = FontHelper.GetFontRegular(Assets);

            ListView listView = FindViewById<ListView>(Resource.Id.robotlanguage_list);
            listView.ItemClick += OnListItemClick;

            try
            {
                // If this call fails the error is shown in an alert, no adapter is set and
                // availableLanguagesdata stays null.
                availableLanguagesdata = await Cloud.AvailableLanguages();
                listView.Adapter = new LanguageAdapter(this, availableLanguagesdata, RobotManager.Instance.Scope.Data.Settings.Language);
            }
            catch (System.Exception e)
            {
                AlertMessage.ShowError(this, e);
            }
        }

        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (e.Position <= availableLanguagesdata.Count())
            {
                // The Iso639_2 code of the tapped row is the value sent to the robot.
                string name = availableLanguagesdata[e.Position].Iso639_2;
                SetRobotSettings(null, null, name);
            }
        }

        private async void SetRobotSettings(bool? ecoMode, bool? mute, string language)
        {
            try
            {
                // Passing null for eco mode and mute sends only the language in this call.
                await RobotManager.Instance.SetRobotSettings(ecoMode, mute, language);
                Finish();
            }
            catch (System.Exception e)
            {
                // On failure the page is closed through the alert's callback as well, so the user
                // returns to the previous screen either way.
                AlertMessage.ShowError(this, e, () => { Finish(); });
            }
        }
    }
}

/*
 * Shows an array of AvailableLanguage entries. Each row has the language's display name and a
 * checkbox. The box is checked when the entry's Iso639_2 code equals the current language string
 * given at construction. The array and the current language are fixed in readonly fields, so
 * showing another selection needs a new adapter.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using TelsaRio.Common.Common.Model;

namespace TelsaRio.Droid
{
    /// <summary>
    /// One row per language the robot can speak; the robot's current language is checked.
    /// </summary>
    public class LanguageAdapter : BaseAdapter<AvailableLanguage>
    {
        private readonly Activity context;
        private readonly AvailableLanguage[] languages;
        private readonly string currentLanguage;

        public LanguageAdapter(Activity context, AvailableLanguage[] languages, string currentLanguage)
        {
            this.context = context;
            this.languages = languages;
            this.currentLanguage = currentLanguage;
        }

        public override AvailableLanguage this[int position] => languages[position];

        public override int Count => languages.Length;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.robotLanguageitem, null);
            view.FindViewById<TextView>(Resource.Id.robot_language_name).Text = languages[position].DisplayName;
            // The == comparison is ordinal and case-sensitive, so "eng" does not match "ENG".
            view.FindViewById<CheckBox>(Resource.Id.checkBox).Checked = languages[position].Iso639_2 == currentLanguage;
            return view;
        }
    }
}

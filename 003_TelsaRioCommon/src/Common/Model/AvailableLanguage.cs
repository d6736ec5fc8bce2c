/*
 * Resolves a three-letter language code to a native name and a localized display name, and caches
 * both per code in a static dictionary shared by all instances. "zht" and "zhs" are matched
 * through Windows three-letter names, and every other code through ISO three-letter names. If no
 * culture matches, FirstOrDefault yields null and the dereference throws. Any exception makes both
 * names fall back to the code itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelsaRio.Common.Common.Model {
    public class AvailableLanguage {

        public string Iso639_2 { get; set; }
        public string NativeName { get; set; }
        public string DisplayName { get; set; }

        /// <summary>
        /// Keyed by the exact code string, so differently cased codes get separate entries.
        /// </summary>
        private static Dictionary<string, Tuple<string, string>> _stored = new Dictionary<string, Tuple<string, string>>();

        public AvailableLanguage() {

        }

        /// <summary>
        /// A null code throws from ContainsKey, before the try block can apply the fallback.
        /// </summary>
        public AvailableLanguage(string iso639_2) {
            Iso639_2 = iso639_2;
            if (_stored.ContainsKey(iso639_2)) {
                var info = _stored[iso639_2];
                NativeName = info.Item1;
                DisplayName = info.Item2;
                return;
            }
            try {
                if (iso639_2.ToLower() == "zht") { // Special handling for TC-Chinese
                    var tcCulture = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures).FirstOrDefault((arg) => arg.ThreeLetterWindowsLanguageName.ToLower() == "cht");
                    NativeName = tcCulture.NativeName.Replace("台湾", "台灣");  // I know this looks funny, but it is correct in that we want the same version of "Taiwan" like in the German localization (台灣)
                    DisplayName = Language.Get("LanguageName_zhTW");
                }
                else if (iso639_2.ToLower() == "zhs") { // Special handling for SC-Chinese
                    var scCulture = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures).FirstOrDefault((arg) => arg.ThreeLetterWindowsLanguageName.ToLower() == "chs");
                    NativeName = scCulture.NativeName;
                    DisplayName = Language.Get("LanguageName_zh");
                }
                else {
                    var info = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures).FirstOrDefault((arg) => arg.ThreeLetterISOLanguageName.ToLower() == iso639_2.ToLower());
                    NativeName = info.NativeName;
                    // The resource key is built from the first matching culture's Name.
                    DisplayName = Language.Get("LanguageName_" + info.Name);
                }
            }
            catch (Exception e) {
                ConsoleEx.WriteLine(e);
                ConsoleEx.LogInCloud(e, "Available-Language");
                NativeName = iso639_2;
                DisplayName = iso639_2;
            }
            // Also caches fallback names, so a failing code is not looked up again.
            _stored.Add(iso639_2, new Tuple<string, string>(NativeName, DisplayName));
        }

        /// <summary>
        /// Lets lists and pickers show the localized name directly.
        /// </summary>
        public override string ToString() {
            return DisplayName;
        }
    }
}

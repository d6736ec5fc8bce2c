/*
 * Turns slash-separated text keys into Android string resources through the application instance.
 * When the lookup fails, it falls back to the supplied default text.
 */
using System;
using Android.Content;
using Android.Runtime;
using TelsaRio.Common.Common;

namespace TelsaRio.Droid
{
    public class AndroidLanguage : ILanguageDelegate
    {
        public AndroidLanguage()
        {            
		}
		
		public string Get(string key)
        {
            // The key itself is the fallback text.
            return Get(key, key);
		}
		
		public string Get(string key, string value)
        {
            try
            {

				// Slashes become underscores, so "Menu/Title" looks up Resource.String.Menu_Title;
				// if no such field exists, GetField returns null, the next call throws, and the
				// catch returns the fallback.
				var splitted = key.Split ('/');
				var mappedKey = splitted [0];
				for (int i = 1; i < splitted.Length; i++) {
					mappedKey += "_" + splitted [i];
				}
				var stringId = (int) typeof(Resource.String).GetField(mappedKey).GetRawConstantValue();

                return TelsaRioApplication.Instance.GetString(stringId);
            }
            catch (Exception e)
            {
                Console.WriteLine("Key: {0}", key);
                Console.WriteLine(e.ToString());
                return value;
            }
        }
    }

}

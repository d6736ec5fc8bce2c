/*
 * Context extension that maps a slash-separated key to an Android string resource with the same
 * underscore mapping, returning the key itself when no resource matches.
 */
using System;
using Android.Content;

namespace TelsaRio.Droid
{
    public static class AndroidLanguageHelper
    {
        public static String GetString(this Context context, string key)
        {
            try
            {

                var splitted = key.Split ('/');
                var mappedKey = splitted [0];
                for (int i = 1; i < splitted.Length; i++) {
                    mappedKey += "_" + splitted [i];
                }
                // A key with no matching Resource.String field throws here and ends in the catch
                // below.
                var stringId = (int) typeof(Resource.String).GetField(mappedKey).GetRawConstantValue();

                return context.Resources.GetString(stringId);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return key;
            }
        }
    }
}

/*
 * Lookup contract for localized text by key, with a two-argument overload.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TelsaRio.Common.Common
{
    public interface ILanguageDelegate
    {
        string Get(string key);
        string Get(string key, string value);
    }
}

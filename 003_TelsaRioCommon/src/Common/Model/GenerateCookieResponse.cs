/*
 * Deserializes a "cookie" field that must be present but may be null.
 */
namespace TelsaRio.Common.Common.Model {
    public class GenerateCookieResponse {
        [Newtonsoft.Json.JsonProperty("cookie", Required = Newtonsoft.Json.Required.AllowNull)]
        public string Cookie { get; set; }

    }
}

/*
 * Exposes platform string storage as an indexer: a missing or empty value reads as an empty
 * string, and writing null stores an empty string.
 */
namespace TelsaRio.Common.Common {
    public class PersistStrings {

        public string this[string key] {
            get {
                var result = PlatformSpecific.Instance.StorageStringForKey(key);
                if (string.IsNullOrEmpty(result)) {
                    return string.Empty;
                }

                return result;
            }

            set {
                PlatformSpecific.Instance.StorageSetString(value ?? string.Empty, key);
            }
        }

        /// <summary>
        /// Tests for null only, so a key that was set to null or empty still counts as present.
        /// </summary>
        public bool Contains(string key) {
            return PlatformSpecific.Instance.StorageStringForKey(key) != null;
        }
    }
}

/*
 * Gives one storage key a Value property; every get and set goes straight to platform storage, and
 * null passes through unchanged.
 */
namespace TelsaRio.Common.Common {
    public class StringDiskVar {
        private readonly string key;

        public StringDiskVar(string key) {
            this.key = key;
        }

        public string Value {
            get => PlatformSpecific.Instance.StorageStringForKey(this.key);
            set => PlatformSpecific.Instance.StorageSetString(value, this.key);
        }
    }
}

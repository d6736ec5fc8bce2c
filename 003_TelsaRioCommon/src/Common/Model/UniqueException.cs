/*
 * Exception whose ErrorCode is derived from its message text; ToString shows only that message.
 */
using System;
using Newtonsoft.Json;

namespace TelsaRio.Common.Common.Model {
    public class UniqueException : Exception {

        public UniqueException(string message) : base(message) { }

        public override string ToString() {
            return string.Format("[UniqueException: Message={0}]", Message);
        }

        /// <summary>
        /// The hash can be negative, so codes range from -9999 to 9999.
        /// </summary>
        public int ErrorCode { get { return Message.GetHashCode() % 10000; } }
    }
}

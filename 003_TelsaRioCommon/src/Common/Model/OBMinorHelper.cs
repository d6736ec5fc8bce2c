/*
 * Converts OBMinor to and from the numeric minor code of a given protocol version by matching enum
 * member names. Each version has its own enum, so the same name can map to different numbers.
 */
using System;
using TelsaRio.Common.RobotCommunications;

namespace TelsaRio.Common.Common.Model {
    public static class OBMinorHelper {
        /// <summary>
        /// Returns -1 if the name has no member in that version's enum; throws on an unknown
        /// protocol version.
        /// </summary>
        public static int ToInt(this OBMinor minor, uint protocolVersion) {
            var minorString = minor.ToString();
            if (protocolVersion == OB.ProtocolVersion_2019041001) {
                if (!Enum.TryParse(minorString, out OBMinor_2019041001 minor2_1)) { return -1; }
                return (int)minor2_1;
            }
            if (protocolVersion == OB.ProtocolVersion_2016100701) {
                if (!Enum.TryParse(minorString, out OBMinor_2016100701 minor2_0)) { return -1; }
                return (int)minor2_0;
            }
            if (protocolVersion == OB.ProtocolVersion_2016062801) {
                if (!Enum.TryParse(minorString, out OBMinor_2016062801 minor1)) { return -1; }
                return (int)minor1;
            }
            throw new Exception("Unknown protocol version: " + protocolVersion);
        }

        public static OBMinor FromInt(int intValue, uint protocolVersion) {       
            // An unknown version makes ToString return null and yields _FAILED_. An int without a
            // named member becomes a digit string, which TryParse accepts as that raw number.
            if (!Enum.TryParse(ToString(intValue, protocolVersion), out OBMinor minor)) return OBMinor._FAILED_;
            return minor;
        }

        static string ToString(int intValue, uint protocolVersion) { 
            if (protocolVersion == OB.ProtocolVersion_2019041001) {
                return ((OBMinor_2019041001)intValue).ToString();
            }
            if (protocolVersion == OB.ProtocolVersion_2016100701) {
                return ((OBMinor_2016100701)intValue).ToString();
            }
            if (protocolVersion == OB.ProtocolVersion_2016062801) {
                return ((OBMinor_2016062801)intValue).ToString();
            }
            return null;
        }
    }
}

/*
 * Message header with magic, major and minor numbers, two user words and payload length. The
 * parameterless constructor presets magic to MAGIC. The other constructor copies every value as
 * given.
 */
using System;

namespace TelsaRio.Common.Common.Model {
  public class Header {

    public Header() {
      magic = MAGIC;
    }

    public Header(uint magic, uint major, OBMinor minor, uint user1, uint user2, uint payloadLength) {
      this.magic = magic;
      this.major = major;
      this.minor = minor;
      this.user1 = user1;
      this.user2 = user2;
      this.payloadLength = payloadLength;
    }

    public uint magic { get; set; }
    public uint major { get; set; }
    public OBMinor minor { get; set; }
    public uint user1 { get; set; }
    public uint user2 { get; set; }
    public uint payloadLength { get; set; }

    public const Int32 MAGIC = 0x01CCBA4A;
  }
}

/*
 * Wraps raw payload bytes, empty by default; getString decodes the whole array as UTF-8.
 */
using System.Text;

namespace TelsaRio.Common.Common.Model {
  public class Payload {

    public Payload() {
      payloadData = new byte[0];
    }

    public Payload(byte[] data) {
      payloadData = data;
    }

    public string getString() {
      return Encoding.UTF8.GetString(payloadData, 0, payloadData.Length);
    }

    public byte[] payloadData { get; set; }
  }
}

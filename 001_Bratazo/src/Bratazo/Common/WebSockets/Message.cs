/*
 * A socket message: its type, a command name and an untyped body.
 */
using System;

namespace Bratazo.Common.WebSockets
{
  public class Message
  {
    public MessageType Type { get; set; }
    public string Command { get; set; }
    public Object Body { get; set; }
  }
}

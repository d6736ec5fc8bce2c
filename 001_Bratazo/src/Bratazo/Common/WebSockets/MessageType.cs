/*
 * Socket message kinds are numbered from 1, so a zero value matches none of them.
 */
namespace Bratazo.Common.WebSockets
{
    public enum MessageType
    {
        Request = 1,
        Response = 2,
        Event = 3,
    }
}

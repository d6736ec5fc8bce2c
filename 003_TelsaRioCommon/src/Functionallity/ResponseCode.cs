/*
 * Result codes with OK as 0 and each failure kind numbered upward from Error as 1.
 */
namespace TelsaRio.Common.Functionallity
{
    public enum ResponseCode
    {
        OK = 0,
        Error,
        EmailAlreadyExists,
        NoConnection,
        NoRobotConnected,
        WrongEmailOrPassword,
        ProtocolIncompatible
    }
}

namespace TelsaRio.Common.Services.Delta.Messages
{
    /// <summary>
    /// A plain in-app message with no extra fields.
    /// </summary>
    public interface IBasicMessage : IMessage
    {
    }
}

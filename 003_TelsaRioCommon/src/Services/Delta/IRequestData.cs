namespace TelsaRio.Common.Services.Delta
{
    /// <summary>
    /// Marks a body sent to the Delta api.
    /// </summary>
    public interface IRequestData
    {
    }
}

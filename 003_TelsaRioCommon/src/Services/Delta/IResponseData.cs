namespace TelsaRio.Common.Services.Delta
{
    /// <summary>
    /// Marks a body answered by the Delta api.
    /// </summary>
    public interface IResponseData
    {
    }
}

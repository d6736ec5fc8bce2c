/*
 * States of a cached image: none, fetching, fetched, failed or invalid.
 */
namespace TelsaRio.Common.CleaningSessions
{
    public enum CachedImageStatus
    {
        none,
        fetching,
        fetched,
        failed,
        invalid
    }
}

namespace TelsaRio.Droid
{
    /// <summary>
    /// Request codes of activities started for a result.
    /// </summary>
    public enum RequestCode
    {
        ContextHelp = 1,
    }
}

/*
 * Empty class with only a parameterless constructor; it holds no state or behavior.
 */
namespace TelsaRio.Common.Communications
{
    public class CloudCommunication
    {
        public CloudCommunication()
        {
            
        }
    }
}

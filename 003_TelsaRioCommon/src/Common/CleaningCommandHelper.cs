/*
 * Extension on CleaningCommand that reports a command as usable through the cloud; it returns true
 * for any input.
 */
namespace TelsaRio.Common.Common
{
	public static class CleaningCommandHelper
    {
        public static bool IsCloudCompatible(this CleaningCommand cleaningCommand){
            return true;
        }
    }
}

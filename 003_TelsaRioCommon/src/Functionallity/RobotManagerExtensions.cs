using Bratazo.Common;
using Bratazo.Common.Api;
using TelsaRio.Common.Communications;
using TelsaRio.Common.Common;

namespace TelsaRio.Common.Functionallity
{
    public static class RobotManagerExtensions
    {
        /// <summary>
        /// Localized text: [New software is available. Cleaning will be interrupted. Do you want to update?]
        /// </summary>
        public static string LocalizedDoYouWantToUpdateText(this RobotManager robotManager)
        {
			// The interruption notice is appended only while the robot is cleaning, separated by a
			// blank line.
			string text = Language.Get("NewSoftware");
            if (robotManager.Scope.IsCleaning)
			{
				text += "\n\n" + Language.Get("CleaningWillBeInterrupted_Body");
			}
            return text;
        }
	}
}

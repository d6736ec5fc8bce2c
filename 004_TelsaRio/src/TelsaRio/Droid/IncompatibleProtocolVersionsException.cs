/*
 * Exception carrying the localization key "IncompatibleProtocolVersions" for its message.
 */
using Android.App;
using Android.OS;
using TelsaRio.Common.Functionallity;

namespace TelsaRio.Droid
{
	class IncompatibleProtocolVersionsException : LocalizedException
	{
		public IncompatibleProtocolVersionsException() : base("IncompatibleProtocolVersions")
		{

		}
	}
}

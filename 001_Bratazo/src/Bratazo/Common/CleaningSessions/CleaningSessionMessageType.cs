namespace Bratazo.Common.CleaningSessions
{
	/// <summary>
	/// Values start at 1; ErrorRemoved only clears an earlier Error message and does not end the
	/// session.
	/// </summary>
	public enum CleaningSessionMessageType
    {
		/// <summary>
		/// Optional additional information to the UI
		/// </summary>
		Normal = 1,
		/// <summary>
		/// Error - robot stopped cleaning because of some error, non recuperable without user intervention or some additional time to pass
		/// </summary>
		Error = 2,
		/// <summary>
		/// Error removed - optional informational update to the UI regarding stoppage that was caused by previous error, 
		/// the UI shall no longer display this error.
		///  Cleaning will either resume or end with one of the other <see cref="CleaningSessionCompletion" /> states.
		/// </summary>
		ErrorRemoved = 3,
		/// <summary>
		/// The robot's pose could not be trusted, so the session's map and figures are not shown.
		/// </summary>
		NotReliable = 4,
	}
}

namespace MIVEFEN.Rater
{
	/// <summary>
	/// Will only be returned when the user explicitly called Rater's Show() method.
	/// </summary>
	public enum RaterResult
	{
		/// <summary>
		/// The user ignored Rater and continued on with their activity.
		/// </summary>
		NotShown,
		/// <summary>
		/// The user interacted with Rater and selected to be asked later.
		/// </summary>
		Later,
		/// <summary>
		/// The user interacted with Rater and selected bad feedback.
		/// </summary>
		Low,
		/// <summary>
		/// The user interacted with Rater and selected good feedback.
		/// </summary>
		High,
		/// <summary>
		/// The user came back after selecting good feedback.
		/// </summary>
		CameBackAfterHigh,
	}
	/// <summary>
	/// Known results from showing the Rater window.
	/// </summary>
	public enum RaterShowResult
	{
		/// <summary>
		/// Success.
		/// </summary>
		Ok,
		/// <summary>
		/// The Rater window was already shown.
		/// </summary>
		AlreadyShown,
		/// <summary>
		/// No Rater Event unblocked this call to show, e.g. events were fired, but the conditions didn't match.
		/// </summary>
		InactiveTrigger,
		/// <summary>
		/// The user already rated.
		/// </summary>
		AlreadyRated,
		/// <summary>
		/// Rater is not enabled for this version.
		/// </summary>
		IsNotEnabled,
		/// <summary>
		/// Specific conditions were set and they weren't satisfied.
		/// </summary>
		ConditionsNotSatisfied,
		/// <summary>
		/// Rater config is being updated, so this call could not finish successfully.
		/// </summary>
		ConfigBeingDownloaded,
		/// <summary>
		/// The RaterWindow is not loaded.
		/// </summary>
		WindowNotReady,
		/// <summary>
		/// The rater window was skipped too many times.
		/// </summary>
		SkippedTooManyTimes,
		/// <summary>
		/// No inet connection.
		/// </summary>
		NoConnection
	};
}

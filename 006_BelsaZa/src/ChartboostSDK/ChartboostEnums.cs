/// <summary>
/// Chartboost enums
/// </summary>
namespace ChartboostSDK {

///
/// Click error types.
///
	public enum CBClickError{
		/// <summary>
		/// Reasons a click on an ad could not be completed.
		/// </summary>
		UriInvalid,
		UriUnrecognized,
		AgeGateFailure,
		Internal
	};

/// <summary>
/// Level type to properly record a gameplay level. 5 Options:
/// CBLevelTypeHighestLevelReached, CBLevelTypeCurrentArea, CBLevelTypeCharacterLevel,
/// CBLevelTypeOtherSequential, CBLevelTypeOtherNonSequential
/// </summary>
	public enum CBLevelType {
		/// <summary>
		/// Values start at 1 and are explicit; keep them stable, since they may be passed on to the
		/// ad network as numbers.
		/// </summary>
		HIGHEST_LEVEL_REACHED = 1,
		CURRENT_AREA = 2,
		CHARACTER_LEVEL = 3,
		OTHER_SEQUENTIAL = 4,
		OTHER_NONSEQUENTIAL = 5};

///
/// Status bar behaviors that will be respected by Chartboost.
/// CBStatusBarBehavior0 - Chartboost will completely ignore any status bar buttons and behavior.
/// CBStatusBarBehaviorRespectButtons - Chartboost will display ads in a manner that respects any
/// status bar buttons, such as Android’s back button.
/// CBStatusBarBehaviorRespect - Chartboost will display ads in a manner that respects the status
/// bar as a whole and will not overlap it at all.
///
	public enum CBStatusBarBehavior {
		/// <summary>
		/// Ordered from least to most respect for the status bar.
		/// </summary>
		Ignore,
		RespectButtons,
		Respect
	};
}

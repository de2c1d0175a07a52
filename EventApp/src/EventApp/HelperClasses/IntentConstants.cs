namespace EventApp.HelperClasses;

// contains constants to pass from one activity to another
internal readonly struct IntentConstants
{
	// constant to store and retrieve event id from intent
	internal const string EVENT_ID = "EVENT_ID";

	// constant to store and retrieve event code from intent
	internal const string EVENT_CODE = "EVENT_CODE";

	/// <summary>
	/// Key for passing a model object between activities.
	/// </summary>
	internal const string MODEL = "MODEL";

	/// <summary>
	/// Key for passing which screen started the activity.
	/// </summary>
	internal const string COME_FROM = "COME_FROM";
}

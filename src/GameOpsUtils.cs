using System.Collections.Generic;

/// <summary>
/// Shorthands for reporting analytics events through GameOps.
/// </summary>
public static class GameOpsUtils
{
	public static void ReportEvent(string eventName)
	{
		GameOps.ReportEvent(eventName);
	}

	public static void ReportEvent(string eventName, Dictionary<string, object> parameters)
	{
		GameOps.ReportEvent(eventName, parameters);
	}

	/// <summary>
	/// An event with a single parameter.
	/// </summary>
	public static void ReportEvent(string eventName, string key, string value)
	{
		GameOps.ReportEvent(eventName, new Dictionary<string, object> { { key, value } });
	}
}

/*
 * Event-name constants and pass-through calls to Unity Analytics CustomEvent, with or without a
 * parameter dictionary.
 */
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;

public class MyAnalytics 
{
	/// <summary>
	/// Names follow a Category/Action form.
	/// </summary>
	public const string MainSkinSelected = "Main/SkinSelected";

	public const string ProgressLevelCompleted = "Progress/LevelCompleted";
	public const string GeneratorLevelCompleted = "Generator/LevelCompleted";

	public static void CustomEvent(string eventName)
	{
		Analytics.CustomEvent(eventName);
	}

	public static void CustomEvent(string eventName, IDictionary<string, object> p)
	{
		Analytics.CustomEvent(eventName, p);
	}
}

/*
 * Wraps Unity Ads to check placement readiness and show an ad, turning ShowResult into its own
 * Result.
 */
using UnityEngine;
using UnityEngine.Advertisements;

using UnityEngine.Analytics;
using Newtonsoft.Json;

public static class MyAds
{
	public enum Result
	{
		Failed,
		Skipped,
		Finished
	}

	public static bool IsReady(string placementId)
	{
		return Advertisement.IsReady(placementId);
	}

	public static void Show(string placementId, System.Action<Result> resultCallback)
	{
		var showOptions = new ShowOptions
		{
			resultCallback = result => { resultCallback.Invoke(ToResult(result)); }
		};

		Advertisement.Show(placementId, showOptions);
	}

	public static Result ToResult(ShowResult value)
	{
		// The cast relies on Result matching ShowResult's member order and values.
		return (Result) value;
	}
}

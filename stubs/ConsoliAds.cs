// Stand-in for the ConsoliAds ad network (an ad service, not rebuilt): it shows no ad, but logs
// and counts each request, and gives the store page it is set with for rating.
using System.Collections.Generic;
using UnityEngine;

public class ConsoliAds
{
	public static readonly ConsoliAds Instance = new ConsoliAds();
	public readonly List<int> requests = new List<int>();
	public string rateUsURL;

	public void ShowAd(int sceneIndex)
	{
		requests.Add(sceneIndex);
		Debug.Log("ConsoliAds: ad " + sceneIndex + " requested (none shown)");
	}

	public string RateUsURL() => rateUsURL;
}

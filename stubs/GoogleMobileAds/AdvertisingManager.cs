// Stand-in for the ad service: showing an interstitial only logs it and counts it.
using UnityEngine;

public static class AdvertisingManager
{
    public static int InterstitialsShown;

    public static void ShowInterstitial()
    {
        InterstitialsShown++;
        Debug.Log("Interstitial shown");
    }
}

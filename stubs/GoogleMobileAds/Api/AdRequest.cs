// Stand-in for the Google Mobile Ads plug-in's API types that the ad interfaces name (no ads are loaded).
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }
}

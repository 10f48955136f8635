using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Abstraction interface for the native AdLoader class.
    /// </summary> 
    public interface IAdLoaderClient
    {
        /// <summary>
        /// Called when the native ad request failed to load an ad.
        /// </summary>
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// Called when the native ad request loads a custom native ad.
        /// </summary>
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        /// <summary>
        /// Loads a native ad.
        /// </summary>
        void LoadAd(AdRequest request);
    }
}

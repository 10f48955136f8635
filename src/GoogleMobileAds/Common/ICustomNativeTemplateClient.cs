using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Abstraction interface for custom template native ads.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        /// <summary>
        /// Returns the ID (Unique identifier from GAdManager) for this native custom template.
        /// </summary>
        string GetTemplateId();

        /// <summary>
        /// Returns the image asset with the provided key as a byte array.
        /// </summary>
        byte[] GetImageByteArray(string key);

        /// <summary>
        /// Returns the list of all available asset keys.
        /// </summary>
        List<string> GetAvailableAssetNames();

        /// <summary>
        /// Returns the text asset with the provided key.
        /// </summary>
        string GetText(string key);

        /// <summary>
        /// Performs the click action for the asset with the provided key.
        /// </summary>
        void PerformClick(string assetName);

        /// <summary>
        /// Records a custom click impression for the current assets.
        /// </summary>
        void RecordImpression();
    }
}

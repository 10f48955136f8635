namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The type of native ad to filter for when loading.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Filters loaded ad for a native ad with a custom layout.
        /// </summary>
        CustomTemplate
    }
}

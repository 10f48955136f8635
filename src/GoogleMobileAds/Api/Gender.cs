namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Specifies the user's gender.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// The gender is excluded from targeting.
        /// </summary>
        Unknown,

        /// <summary>
        /// The gender is Male.
        /// </summary>
        Male,

        /// <summary>
        /// The gender is Female.
        /// </summary>
        Female
    }
}

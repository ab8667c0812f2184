namespace GoogleMobileAds.Api
{
    using System;

    /// <summary>
    /// Event args passed in a failed to load ad event.
    /// </summary>
    public class AdFailedToLoadEventArgs : System.EventArgs
    {
        /// <summary>
        /// Gets the message describing the reason for the ad failing to load.
        /// </summary>
        /// <value>The message ssociated with the ad failing to load.</value>
        public string Message { get; set; }
    }
}

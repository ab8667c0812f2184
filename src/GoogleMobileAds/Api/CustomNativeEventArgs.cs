namespace GoogleMobileAds.Api
{
    using System;

    /// <summary>
    /// Event args passed in a native ad loaded event.
    /// </summary>
    public class CustomNativeEventArgs : System.EventArgs
    {
        /// <summary>
        /// Gets the native ad associated with the event.
        /// </summary>
        /// <value>The native ad.</value>
        public CustomNativeTemplateAd nativeAd { get; set; }
    }
}

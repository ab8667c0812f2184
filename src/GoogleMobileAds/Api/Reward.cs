namespace GoogleMobileAds.Api
{
    using System;

    /// <summary>
    /// Reward
    /// </summary>
    public class Reward : System.EventArgs {

        /// <summary>
        /// The reward type.
        /// </summary>
        /// <value>The RT.</value>
        public string Type { get; set; }

        /// <summary>
        /// The reward amount.
        /// </summary>
        /// <value>The A.</value>
        public double Amount { get; set; }
    }
}

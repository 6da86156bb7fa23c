using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// RewardBasedVideoAd rewarded event handler args.
    /// </summary>
    public class Reward : System.EventArgs
    {
        /// <summary>
        /// Gets the reward amount associated with a rewarded event.
        /// </summary>
        /// <value>The reward amount.</value>
        public double Amount {get; set;}
        
        /// <summary>
        /// Gets the type associated with a rewarded event.
        /// </summary>
        /// <value>The type of the reward.</value>
        public string Type {get; set;}
    }
}

using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Api.Mediation
{
    /// <summary>
    /// Network extras used as an escape hatch to request-time configurable options.
    /// </summary>
    public abstract class MediationExtras
    {
        /// <summary>
        /// Gets the extras as a String dictionary.
        /// </summary>
        /// <value>The extras as a String dictionary.</value>
        public Dictionary<String, String> Extras { get; protected set; }

        public MediationExtras()
        {
            // Extras starts as an empty dictionary, so subclasses can add entries without creating
            // one.
            Extras = new Dictionary<string, string>();
        }

        /// <summary>
        /// Each subclass names its Android and iOS builder classes.
        /// </summary>
        public abstract String AndroidMediationExtraBuilderClassName  { get; }

        public abstract String IOSMediationExtraBuilderClassName { get; }
    }
}

using System;

namespace ExpressApiClient.Models
{
    /// <summary>
    /// Feature enable flags for an account
    /// </summary>
    public class ExpressAccountFeature
    {
        /// <summary>
        /// primary key
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// UtopiaAccount that has access to the feature
        /// </summary>
        public long UtopiaAccountId { get; set; }
        /// <summary>
        /// UtopiaAccount that has access to the feature
        /// </summary>
        public Guid UtopiaAccountIdentifier { get; set; }

        /// <summary>
        /// Type of the feature
        /// </summary>
        public AccountFeatureEnum FeatureType { get; set; }

        /// <summary>
        /// Feature value (some features are on and off, while others have a value
        /// ex. User licenses, and Storage size
        /// </summary>
        public Int64? FeatureValue { get; set; }

        /// <summary>
        /// True: this feature can be assigned to children accounts False: this feature cannot be assigned
        /// </summary>
        public bool IsAssignable { get; set; }
    }
}

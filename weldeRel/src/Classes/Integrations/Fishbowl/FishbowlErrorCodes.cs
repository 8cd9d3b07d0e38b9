namespace weldeRel.Classes.Integrations.Fishbowl {
    /// <summary>
    /// A listing of the error codes and their meaning
    /// The error code represents the major return code.
    /// Numbering is of major conditions ranges in 1000’s.
    /// Within a range the values are incremented, so
    /// that there are available valid values in case
    /// additional return codes need to be added in the future.
    /// </summary>
    public enum FishbowlErrorCodes {
        /// <summary>
        /// Codes are grouped in ranges of 1000 by condition, for example 3000 and 3100 for missing
        /// customer and vendor records.
        /// </summary>
        Unknown = 0,
        Success = 1000,
        NewApplication = 1110,
        ApplicationNotApproved = 1112,
        /// <summary>
        /// 1162 is listed before 1120; the order of declaration does not change the values.
        /// </summary>
        LoginLimitReached = 1162,
        InvalidLogin = 1120,
        CustomerNotFound = 3000,
        VendorNotFound = 3100
    }
}

/*
 * One user's license state within one account: for each of the six kinds counted in
 * AccountFeatureItemModel, one flag says the user holds it and one says it is locked.
 */
namespace gardeNix.Models
{
    public class UserFeatureModel
    {
        /// <summary>
        /// UserId and AccountId are int here, while AldenoAccount and AldenoUserPermission use long
        /// AldenoUserId.
        /// </summary>
        public int UserId { get; set; }
        public int AccountId { get; set; }
        public string UserName { get; set; }
        public bool HasUserLicense { get; set; }
        public bool UserLicenseIsLocked { get; set; }
        public bool HasQuickbooksLicense { get; set; }
        public bool QuickbooksLicenseIsLocked { get; set; }
        public bool HasZonalOCRLessonsLicense { get; set; }
        public bool ZonalOCRLessonsLicenseIsLocked { get; set; }
        public bool HasSalesForceLicense { get; set; }
        public bool SalesForceLicenseIsLocked { get; set; }
        public bool HasAuditorLicense { get; set; }
        public bool AuditorLicenseIsLocked { get; set; }
        public bool HasEnterpriseAccessLicense { get; set; }
        public bool EnterpriseAccessLicenseIsLocked { get; set; }
    }
}

/*
 * License counts for six license kinds, plus the account's users, whose UserFeatureModel entries
 * hold per-kind has and locked flags.
 */
namespace gardeNix.Models
{
    public class AccountFeatureItemModel
    {
        public int UserLicenseCount { get; set; }
        public int QuickbooksLicenseCount { get; set; }
        public int ZonalOCRLessonsLicenseCount { get; set; }
        public int SalesForceLicenseCount { get; set; }
        public int AuditorLicenseCount { get; set; }
        public int EnterpriseAccessLicenseCount { get; set; }
        public UserFeatureModel[] AccountUsers { get; set; }
    }
}

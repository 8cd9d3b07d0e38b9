/*
 * Kinds of content a field holds. The values are explicit and gapped, with GeneralText at 0 and
 * Unknown at 255.
 */
namespace ZonalOCR.Constants
{
    public enum FieldTextType
    {
        GeneralText,
        Currency = 10,
        CurrencyPlus = 20,
        Date = 40,
        Email = 50,
        SocialSecurityNumber = 60,
        Time = 70,
        UnitedStatesPhoneNumber = 80,
        URL = 130,
        RegularExpression = 140,
        DataValidationList = 150,
        Unknown = 255
    }
}

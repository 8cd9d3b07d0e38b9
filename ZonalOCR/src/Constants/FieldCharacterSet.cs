/*
 * Character sets a field can be limited to, numbered from zero in declared order.
 */
namespace ZonalOCR.Constants
{
    public enum FieldCharacterSet
    {
        AllCharacters,
        AlphaNumeric,
        Arithmetic,
        ArithmeticSymbols,
        Currency,
        CurrencySymbols,
        Digits,
        LowerCase,
        PhoneNumber,
        Punctuation,
        UpperCase
    }
}

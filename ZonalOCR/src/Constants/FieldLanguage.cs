/*
 * Recognition languages for a field. English is 0 and the rest count up, with WesternEuropean
 * fixed at 0xFF.
 */
namespace ZonalOCR.Constants
{
    public enum FieldLanguage
    {
        English,
        Danish,
        Dutch,
        Finnish,
        French,
        German,
        Italian,
        Norwegian,
        Portuguese,
        Spanish,
        Swedish,
        WesternEuropean = 0xFF
    }
}

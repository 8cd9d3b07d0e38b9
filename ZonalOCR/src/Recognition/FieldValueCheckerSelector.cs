/*
 * Maps a field type to a value checker: PageNumber gets a new PageNumberChecker, and every other
 * type gets null, which callers must handle.
 */
using ZonalOCR.Constants;

namespace ZonalOCR.Recognition
{
    public class FieldValueCheckerSelector
    {
        public static IFieldValueChecker GetFieldValueChecker(FieldType fieldType)
        {
            switch (fieldType)
            {
                case FieldType.PageNumber:
                    return new PageNumberChecker();
                default:
                    return null;
            }
        }
    }
}

/*
 * Reports true when any of a field's Height, Width, X or Y values is missing.
 */
#region Usings

using DataAccess.EntityModel;

#endregion

namespace ZonalOCR.Extensions
{
    public static class FieldExtension
    {
        public static bool ZoneIsNull(this Field field)
        {
            return (!field.Height.HasValue || !field.Width.HasValue || !field.X.HasValue || !field.Y.HasValue);
        }
    }
}

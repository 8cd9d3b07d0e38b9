using System;
using System.Linq;
using System.Reflection;

namespace DataTransmission.DTO
{
    /// <summary>
    /// Reflection-based copier used by every transfer object in both directions.
    /// </summary>
    public static class PropetiesMapperObjectExtensions
    {
        /// <summary>
        /// Copies the properties from another object.
        /// </summary>
        /// <param name="to">To.</param>
        /// <param name="from">From which we should copy the properties.</param>
        /// <param name="excludedProperties">The excluded properties.</param>
        public static void CopyPropertiesFrom(this object to, object from, string[] excludedProperties)
        {
            Type toType = to.GetType();
            Type fromType = from.GetType();

            // Only public instance properties of the source are read; a property missing on the
            // target is skipped.
            foreach (PropertyInfo fromPropInfo in fromType.GetProperties())
            {
                // Check that the property is not on the exclusion list
                if (excludedProperties == null || !excludedProperties.Contains(fromPropInfo.Name))
                {
                    // Get matching property in ToType. If both fromType and ToType are the same then skip this step.
                    // If ToType is different to FromType then check the properties using the ToType
                    PropertyInfo toPropInfo = toType == fromType ? fromPropInfo : toType.GetProperty(fromPropInfo.Name);

                    // Ensure property is found by name and is is writeable and that the
                    // property types match
                    if (toPropInfo != null && toPropInfo.CanWrite && fromPropInfo.PropertyType == toPropInfo.PropertyType)
                    {
                        // Get the property value from the source object
                        var value = fromPropInfo.GetValue(from, null);

                        // Assign value to target object
                        toPropInfo.SetValue(to, value, null);
                    }
                }
            }
        }

        public static void CopyPropertiesFrom(this object to, object from)
        {
            CopyPropertiesFrom(to, from, null);
        }
        /// <summary>
        /// Argument order is swapped here so that "from" is the source in both helper forms.
        /// </summary>
        public static void CopyPropertiesTo(this object from, object to)
        {
            CopyPropertiesFrom(to, from, null);
        }
        public static void CopyPropertiesTo(this object from, object to, string[] excludedProperties)
        {
            CopyPropertiesFrom(to, from, excludedProperties);
        }
    }
}

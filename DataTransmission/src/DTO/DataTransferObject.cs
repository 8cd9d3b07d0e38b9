/*
 * Base for objects that copy a class's same-named, same-typed writable properties in and out by
 * reflection, so subclasses only declare matching properties.
 */
using System;

namespace DataTransmission.DTO
{
    public class DataTransferObject<T> where T : class
    {
        public DataTransferObject()
        {
        }

        public DataTransferObject(T t)
        {
            Initialize(t);
        }

        public virtual void Initialize(T entityObject)
        {
            this.CopyPropertiesFrom(entityObject);
        }

        public virtual T ToEntityObject()
        {
            // Activator needs a public parameterless constructor on T.
            T entityObject = Activator.CreateInstance<T>();
           this.CopyPropertiesTo(entityObject);
            return entityObject;
        }
    }
}

/*
 * Moves a route field between entity and file by names instead of ids: the field name and the
 * attribute's display name on export, and lookups by those names on import.
 */
using DataAccess.EntityModel;
using System.Collections.Generic;
using System.Linq;

namespace DataTransmission.DTO
{
    public class RouteField : DataTransferObject<DataAccess.EntityModel.RouteField>
    {
        public RouteField() { }
        public RouteField(DataAccess.EntityModel.RouteField routeField) : base(routeField)
        {
            this.FieldName = routeField.Field.Name;
            if (routeField.AttributeId.HasValue)
            {
                // A route with no profile id is looked up as id 0; if no profile is found, or no
                // attribute matches, AttributeName stays null.
                var profile = BusinessLogic.Profile.ProfileAccessorManager.GetInstance().GetProfileById(routeField.Route.ProfileId ?? 0);
                if (profile!=null)
                {
                    this.AttributeName = profile.Attributes.Where(a => a.AttributeID == routeField.AttributeId.Value).Select(a => a.DisplayName).FirstOrDefault();
                }                
            }
        }

        public string FieldName { get; set; }

        public string AttributeName { get; set; }
        public DataAccess.EntityModel.RouteField ToEntityObject( IEnumerable<DataAccess.EntityModel.Field> fields, IEnumerable<weldeRel.Data.Profiling.AldenoAttribute> attributes)
        {
            DataAccess.EntityModel.RouteField entityObject = base.ToEntityObject();
            // Field and attribute are matched by name, first match; the attribute id is set only
            // when the field matched, and an unmatched route field is returned without a field
            // link.
            DataAccess.EntityModel.Field field = fields.FirstOrDefault(f => f.Name == this.FieldName);
            if (field!=null)
            {
                field.RouteFields.Add(entityObject);
                var attribute = attributes.FirstOrDefault(a => a.DisplayName == AttributeName);
                if (attribute!=null)
                {
                    entityObject.AttributeId = attribute.AttributeID;
                }
            }
            return entityObject;
        }
    }
}

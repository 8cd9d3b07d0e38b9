/*
 * Converts online API objects and profiles into the core cabinet, drawer, directory, file, profile
 * and attribute models. AldenoObjectToAldenoDoc picks the drawer, folder or file converter from
 * the object's TypeEnum. The directory and file converters ask the OnlineApiClient singleton for
 * the cabinet id, and ApiAldenoProfileToCoreAldenoProfile asks it for profile items, so these
 * calls reach the online API. Attribute types map both ways through two switches, and list-type
 * items carry their preset options as XML written by PresetValuesToListData and read by
 * ListDataToPresetValuesName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gardeNix;
using gardeNix.Models;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using System.Xml.Linq;

namespace BusinessLogic.Converters
{
    /// <summary>
    /// Maps online API objects and profiles to the core document, drawer, folder, file and
    /// attribute models.
    /// </summary>
    public class AldenoObjectConverter
    {
        /// <summary>
        /// Only the id and name are copied; the cabinet gets no other fields from the online
        /// object.
        /// </summary>
        public static AldenoCabinet AldenoObjectToAldenoCabinet(AldenoObject aldenoObject)
        {
            return new AldenoCabinet
            {
                CabinetID = aldenoObject.AldenoObjectId,
                Name = aldenoObject.Name
            };
        }
        /// <summary>
        /// The result is typed as the base AldenoDoc, so callers that need drawer, directory or
        /// file members must check the runtime type.
        /// </summary>
        public static AldenoDoc AldenoObjectToAldenoDoc(AldenoObject aldenoObject)
        {
            switch (aldenoObject.TypeEnum)
            {
                case AldenoObjectType.Drawer:
                    return AldenoObjectToAldenoDrawer(aldenoObject);
                case AldenoObjectType.Folder:
                    return AldenoObjectToAldenoDirectory(aldenoObject);
                case AldenoObjectType.File:
                    return AldenoObjectToAldenoFile(aldenoObject);
                default:
                    // Types other than drawer, folder and file map to null.
                    return null;
            }
        }

        public static AldenoDrawer AldenoObjectToAldenoDrawer(AldenoObject aldenoObject)
        {
            // A drawer's online parent is its cabinet, so ParentAldenoObjectId becomes CabinetID and
            // ParentID is set to -1.
            return new AldenoDrawer()
            {
                CabinetID = aldenoObject.ParentAldenoObjectId,
                CreatedByUserID = aldenoObject.CreatedByUser.AldenoUserId,
                DateCreated = aldenoObject.DateCreated,
                DateModified = aldenoObject.DateModified,
                DisplayName = aldenoObject.Name,
                DocID = aldenoObject.AldenoObjectId,
                ParentID = -1,
                HasChildren = true
            };
        }
        /// <summary>
        /// Unlike a drawer, a folder's parent may be another folder, so the cabinet id is looked up
        /// through the API client on each call. HasChildren and HasSubFolders are set to true
        /// without checking for children.
        /// </summary>
        public static AldenoDirectory AldenoObjectToAldenoDirectory(AldenoObject aldenoObject)
        {
            return new AldenoDirectory()
            {
                CabinetID = OnlineApiClient.GetInstance().GetCabinetId(aldenoObject),
                CreatedByUserID = aldenoObject.CreatedByUser.AldenoUserId,
                DateCreated = aldenoObject.DateCreated,
                DateModified = aldenoObject.DateModified,
                DisplayName = aldenoObject.Name,
                DocID = aldenoObject.AldenoObjectId,
                ParentID = aldenoObject.ParentAldenoObjectId,
                HasChildren = true,
                HasSubFolders = true
            };
        }
        /// <summary>
        /// With needCabinetId false, the API lookup is skipped and CabinetID is -1. DisplayName
        /// joins name and extension with a dot, e.g. "report" and "pdf" give "report.pdf"; an empty
        /// extension leaves "report.".
        /// </summary>
        public static AldenoFile AldenoObjectToAldenoFile(AldenoObject aldenoObject, bool needCabinetId = true)
        {
            return new AldenoFile()
            {
                CabinetID = needCabinetId ? OnlineApiClient.GetInstance().GetCabinetId(aldenoObject) : -1,
                CreatedByUserID = aldenoObject.CreatedByUser.AldenoUserId,
                DateCreated = aldenoObject.DateCreated,
                DateModified = aldenoObject.DateModified,
                DisplayName = $"{aldenoObject.Name}.{aldenoObject.Extension}",
                DocID = aldenoObject.AldenoObjectId,
                ParentID = aldenoObject.ParentAldenoObjectId
            };
        }
        /// <summary>
        /// Attributes are built from items fetched by profile id through the API client, so each
        /// one gets its type, required flag and list data through
        /// AldenoProfileItemToAldenoAttribute.
        /// </summary>
        public static weldeRel.Data.Profiling.AldenoProfile ApiAldenoProfileToCoreAldenoProfile(gardeNix.Models.AldenoProfile profile)
        {
            var aldenoProfile = new weldeRel.Data.Profiling.AldenoProfile()
            {
                ProfileID = profile.AldenoProfileId,
                DisplayName = profile.Name
            };
            var items = OnlineApiClient.GetInstance().GetProfileItems(profile.AldenoProfileId);
            // With no items, Attributes stays at its default instead of an empty list.
            if (items != null && items.Count() > 0)
            {
                aldenoProfile.Attributes = new List<AldenoAttribute>();
                foreach (var item in items)
                {
                    aldenoProfile.Attributes.Add(AldenoProfileItemToAldenoAttribute(item));
                }
            }

            return aldenoProfile;
        }

        /// <summary>
        /// Uses the items already on the object profile and makes no API call. Attributes is always
        /// a list here, empty when there are no items, and each attribute gets only id, name and
        /// value, not Type, Required or Data.
        /// </summary>
        public static weldeRel.Data.Profiling.AldenoProfile ApiAldenoObjectProfileToCoreAldenoProfile(AldenoObjectProfile profile)
        {
            var aldenoProfile = new weldeRel.Data.Profiling.AldenoProfile
            {
                ProfileID = profile.AldenoProfile.AldenoProfileId,
                DisplayName = profile.AldenoProfile.Name,
                DocID = profile.AldenoObjectId,
                Attributes = new List<AldenoAttribute>()
            };

            foreach (var item in profile.Items)
            {
                var attrib = new AldenoAttribute
                {
                    AttributeID = item.AldenoProfileItemId,
                    DisplayName = item.Name,
                    Value = item.Value
                };
                aldenoProfile.Attributes.Add(attrib);
            }

            return aldenoProfile;
        }


        /// <summary>
        /// Unknown types fall back to Text in both directions, so the two mappings round-trip only
        /// for the four listed types.
        /// </summary>
        public static TypeEnum AldenoAttributeTypeToApiTypeEnum(AldenoAttributeType attributeType)
        {
            switch (attributeType)
            {
                case AldenoAttributeType.Text:
                    return TypeEnum.Text;
                case AldenoAttributeType.Number:
                    return TypeEnum.Number;
                case AldenoAttributeType.Date:
                    return TypeEnum.Date;
                case AldenoAttributeType.List:
                    return TypeEnum.List;
                default:
                    return TypeEnum.Text;
            }
        }
        public static AldenoAttributeType ApiTypeEnumToAldenoAttributeType(TypeEnum type)
        {
            switch (type)
            {
                case TypeEnum.Text:
                    return AldenoAttributeType.Text;
                case TypeEnum.Number:
                    return AldenoAttributeType.Number;
                case TypeEnum.Date:
                    return AldenoAttributeType.Date;
                case TypeEnum.List:
                    return AldenoAttributeType.List;
                default:
                    return AldenoAttributeType.Text;
            }
        }
        /// <summary>
        /// Data holds the preset options as XML only for List items; every other type gets an empty
        /// string.
        /// </summary>
        public static AldenoAttribute AldenoProfileItemToAldenoAttribute(AldenoProfileItem profileItem)
        {
            return new AldenoAttribute()
            {
                AttributeID = profileItem.AldenoProfileItemId,
                DisplayName = profileItem.Name,
                Type = ApiTypeEnumToAldenoAttributeType(profileItem.TypeEnum),
                Value = profileItem.Value,
                Required = profileItem.IsRequired,
                Data = profileItem.TypeEnum == TypeEnum.List ? PresetValuesToListData(profileItem) : ""
            };
        }

        /// <summary>
        /// Any other type returns its enum name, e.g. TypeEnum.Number gives "Number".
        /// </summary>
        public static string TypeEnumToString(TypeEnum typeEnum)
        {
            // Only List gets a spaced display name; other types use the enum name.
            if (typeEnum == TypeEnum.List)
                return "Preset Values";
            return typeEnum.ToString();
        }

        /// <summary>
        /// Reads the XML built by PresetValuesToListData, e.g. name "Size" with
        /// "&lt;ListData&gt;&lt;Item&gt;S&lt;/Item&gt;&lt;Item&gt;M&lt;/Item&gt;&lt;/ListData&gt;"
        /// gives "Size|S,M".
        /// </summary>
        public static string ListDataToPresetValuesName(string name, string xmlData)
        {
            // xmlData must be well-formed XML, or XDocument.Parse throws.
            var xdoc = XDocument.Parse(xmlData);
            // Descendants matches Item elements at any depth, not only direct children of the
            // root.
            var items = xdoc.Descendants("Item").Select(x => x.Value);

            // Values are joined as they are, so an option that contains a comma cannot be told
            // apart from two options in the result.
            var itemsValues = String.Join(",", items);
            // An empty list becomes a single space, e.g. name "Color" with no items gives "Color|
            // ".
            if (string.IsNullOrEmpty(itemsValues))
                itemsValues = " ";

            return $"{name}|{itemsValues}";
        }
        /// <summary>
        /// Every entry in ValueOptions becomes an Item element in order. XElement escapes XML
        /// special characters in the values, so XDocument.Parse reads them back unchanged.
        /// </summary>
        public static string PresetValuesToListData(AldenoProfileItem profileItem)
        {
            // Builds <ListData><Item>value</Item>...</ListData>, one Item per option, the form
            // ListDataToPresetValuesName reads.
            var data = new XElement("ListData", profileItem.ValueOptions.Select(i => new XElement("Item", i.Value)));
            return data.ToString();
        }
    }
}

/*
 * Converts ExpressApiClient web-service models into the application's profile, attribute and
 * document types. The profile converters build an AldenoProfile and fill its Attributes, and one
 * of them fetches the profile's items from the ExpressApiClient singleton. Both attribute type
 * mappings return Text whatever they are given. AldenoObjectToAldenoDoc picks the drawer,
 * directory or file converter from a node's systemType, and each of those parses the string ids
 * into longs.
 */
using weldeRel.Data;
using weldeRel.Data.Profiling;
using ExpressApiClient;
using ExpressApiClient.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BusinessLogic.Converters
{
   public class ExpressObjectConverter
    {
       public static AldenoProfile ApiAldenoProfileToCoreAldenoProfile(ExpressProfile profile, long accountId)
       {

            var aldenoProfile = new AldenoProfile { ProfileID = profile.id, DisplayName = profile.name };
           // Items are fetched on every call for the given profile and account. Only items with
           // include set become attributes, so 3 items with 2 included give 2 attributes. If none
           // come back, Attributes is not assigned.
           var profiles = ExpressApiClient.ExpressApiClient.GetInstance().GetProfileItems(profile.id, accountId);
            if(profiles != null && profiles.Count() > 0)
            {
                var profileItems = from item in profiles where item.include select item;
                aldenoProfile.Attributes = new List<AldenoAttribute>();
                foreach (var profileItem in profileItems)
                {
                    aldenoProfile.Attributes.Add(AldenoProfileItemToAldenoAttribute(profileItem));
                }
            }
           return aldenoProfile;
       }

       public static AldenoProfile ApiAldenoObjectProfileToCoreAldenoProfile(ExpressNodeProfile profile)
       {
            // A null profileID becomes -1. Unlike the account-based converter, this keeps every
            // item and sets only id, name and value, so Type and Required keep their defaults.
            AldenoProfile aldenoProfile = new AldenoProfile
            {
                ProfileID = profile.profileID ?? -1,
                DisplayName = profile.profileName,
                DocID = profile.nodeID
            };

            aldenoProfile.Attributes = new List<AldenoAttribute>();
            foreach (var profileItem in profile.profileItems)
            {
                var att = new AldenoAttribute { AttributeID = profileItem.id, DisplayName = profileItem.name, Value = profileItem.value };
                aldenoProfile.Attributes.Add(att);
            }

            return aldenoProfile;
        }

       /// <summary>
       /// Every core type, including List, currently maps to the web-service Text type.
       /// </summary>
       public static ExpressAttributeTypeEnum AldenoAttributeTypeToApiTypeEnum(AldenoAttributeType attributeType)
       {
            // Text and List are named explicitly, but they give the same result as the default.
            switch (attributeType)
            {
                case AldenoAttributeType.Text:
                    return ExpressAttributeTypeEnum.Text;
                case AldenoAttributeType.List:
                default:
                return ExpressAttributeTypeEnum.Text;


            }
        }

       /// <summary>
       /// Every numeric type code maps to Text; the value of type is never inspected.
       /// </summary>
       public static AldenoAttributeType ApiTypeEnumToAldenoAttributeType(int type)
       {
            switch (type)
            {
                default:
                    return AldenoAttributeType.Text;
            }
       }

       public static AldenoAttribute AldenoProfileItemToAldenoAttribute(ExpressProfileItem profileItem)
       {
           // Type goes through ApiTypeEnumToAldenoAttributeType, so it is always Text; Required is
           // copied from the item.
           return new AldenoAttribute { AttributeID = profileItem.id, DisplayName = profileItem.name, Type = ApiTypeEnumToAldenoAttributeType(profileItem.type), Value = profileItem.value, Required = profileItem.required };
       }
       public static AldenoDoc AldenoObjectToAldenoDoc(ExpressNode node)
       {
            // Only Drawer, Folder and File nodes convert; any other systemType, such as Account or
            // Cabinet, gives null.
            switch (node.systemType)
            {
                case ExpressNodeType.Drawer:
                    return AldenoObjectToAldenoDrawer(node);
                case ExpressNodeType.Folder:
                    return AldenoObjectToAldenoDirectory(node);
                case ExpressNodeType.File:
                    return AldenoObjectToAldenoFile(node);
            }
       return null;

       }

       public static AldenoDrawer AldenoObjectToAldenoDrawer(ExpressNode node)
       {
            // The node's parentID is stored as CabinetID, while ParentID is fixed at -1 and
            // HasChildren is always true. Convert.ToInt64 throws FormatException on non-numeric id
            // text.
            return new AldenoDrawer { CabinetID = Convert.ToInt64(node.parentID), DisplayName = node.name, DocID = Convert.ToInt64(node.id), ParentID = -1, HasChildren = true };    

       }

       public static AldenoDirectory AldenoObjectToAldenoDirectory(ExpressNode node)
       {
          // Keeps the parent link as ParentID and copies hasChildren from the node.
          return new AldenoDirectory { DisplayName = node.name, DocID = Convert.ToInt64(node.id), ParentID = Convert.ToInt64(node.parentID), HasChildren = node.hasChildren };
       }

        public static AldenoFile AldenoObjectToAldenoFile(ExpressNode node)
        {
            // HasChildren is not set for files.
            return new AldenoFile { DisplayName = node.name, DocID = Convert.ToInt64(node.id), ParentID = Convert.ToInt64(node.parentID)};
        }
    }
}

using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace weldeRel.Settings
{
    /// <summary>
    /// The data contract name and namespace are fixed explicitly, so renaming the enum or its
    /// members changes the serialized form.
    /// </summary>
    [DataContract(Name = "AldenoPreviewProvider", Namespace = "ServerTasks")]
    public enum AldenoPreviewProvider
    {
        [EnumMember]
        Legacy,
        [EnumMember]
        Adobe,
        [EnumMember]
        Drarivan,
        [EnumMember]
        CefSharp,
        /// <summary>
        /// Names the client pages use for Legacy and Adobe; not wire members of their own.
        /// </summary>
        Classic = Legacy,
        Acrobat = Adobe
    }
}

using System;
namespace weldeRel.Commands
{
    public class XLinkCmd
    {
        public const String OptionsList    = "OptionsList";
        public const String SaveXlinkMapping = "SaveXlinkMapping";
        public const String RequestDrawerFieldMapping = "RequestDrawerFieldMapping";
        
        public const String Type        = "XLink";
    }
}

using System;
namespace weldeRel.Commands
{
    public class AdminCmd
    {
        public const String UpdateServerSettings = "UpdateServerSettings";
        public const String ClientUpdate = "UpdateCheck";
        public const String ServerSettings = "ServerSettings";
        public const String OCRSettings = "OCRSettings";
        public const String UpdateOCRSettings = "UpdateOCRSettings";
        public const String GetOCRStatus = "GetOCRStatus";
        public const String SetOCRStatus = "SetOCRStatus";
        public const String ClearUserLogs = "ClearUserLogs";
        
        public const String Type = "Admin";
    }
}

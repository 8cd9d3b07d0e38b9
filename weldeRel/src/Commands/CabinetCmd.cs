using System;
namespace weldeRel.Commands
{
    public class CabinetCmd
    {
        public const String CabinetList = "CabinetList";
        public const String CabinetDrawerCount = "CabinetDrawerCount";
        public const String UpdateCabinet = "UpdateCabinet";
        public const String DeleteCabinet = "DeleteCabinet";
        public const String GetAllDrawerFieldInfo = "GetAllDrawerFieldInfo";
        public const String GetDrawerFieldInfo = "GetDrawerFieldInfo";
        public const String SetDrawerFieldInfo = "SetDrawerFieldInfo";
        public const String GetDrawerPatterns = "GetDrawerPatterns";
        public const String SetDrawerPatterns = "SetDrawerPatterns";

        public const String Type = "Cabinet";
    }
}

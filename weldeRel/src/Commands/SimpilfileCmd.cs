using System;
namespace weldeRel.Commands
{
    public class SimpilfileCmd
    {
        public const String SendToSimpilfile = "SendToSimpilfile";
        public const String UpdatePackage = "UpdatePackage";
        public const String UpdateAllPackages = "UpdateAllPackages";
        public const String GetPackagesForDisplay = "GetPackagesForDisplay";
        public const String RemoveFromEvriNix = "RemoveFromEvriNix";
        public const String AddToExsistingPackage = "AddToExsistingPackage";

        public const String Type = "Simpilfile";
    }
}

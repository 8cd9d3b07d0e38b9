using System;
namespace weldeRel.Commands
{
    public class SearchCmd
    {
        public const String Drawers = "Drawers";
        public const String DrawersFiltered = "DrawersFiltered";
        public const String Advanced = "Advanced";
        public const String Type = "Search";
    }
}

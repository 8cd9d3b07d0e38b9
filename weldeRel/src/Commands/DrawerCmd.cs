using System;
namespace weldeRel.Commands 
{
    public class DrawerCmd
    {
        public const String Drawer = "Drawer";

        public const String DrawerInfo = "DrawerInfo";
        public const String UpdateDrawer = "UpdateDrawer";
        public const String MassUpdateDrawer = "MassUpdateDrawer";
        public const String DeleteDrawer = "DeleteDrawer";
        public const String ShredDrawer = "ShredDrawer";
        public const String ShredDeletedDrawer = "ShredDeletedDrawer";
        public const String RestoreDeletedDrawer = "RestoreDeletedDrawer";
        public const String DeletedDrawers = "DeletedDrawers";
        public const String MoveDrawerToCabinet = "MoveDrawerToCabient";

        public const String GetDeletedItems = "GetDeletedItems";
        public const String RestoreDeletedItem = "RestoreDeletedItem";
        public const String ShredDeletedItem = "ShredDeletedItem";

        public const String GetAllDrawers = "GetAllDrawers";

        public const String PerformOpenDrawerCommand = "PerformOpenDrawerCommand";

        public const String Type = "Drawer";
    }
}

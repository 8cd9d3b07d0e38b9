using System;
namespace weldeRel.Commands
{
    public class FolderCmd
    {
        public const String FolderCreate    = "FolderCreate";
        public const String FolderRename    = "FolderRename";
        public const String FolderDelete    = "FolderDelete";
        public const String FolderMove      = "FolderMove";
        public const String BatchFolderCreate = "BatchFolderCreate";
        public const String Type        = "Folder";
    }
}

using System;
namespace weldeRel.Commands 
{
    public class FileCmd
    {
        public const String CheckInFile   = "CheckInFile";
        public const String File          = "File";
        public const String Update        = "Update";
        public const String FileSessions  = "FileSessions";
        public const String ReleaseFileSession = "ReleaseFileSessions";
        public const String RenameFile    = "RenameFile";
        public const String DeleteFile    = "DeleteFile";
        public const String MoveFile      = "MoveFile";
        public const String VerifyFileTransaction = "VerifyFileTransaction";
        public const String Type        = "File";
    }
}

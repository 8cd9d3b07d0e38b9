using System;
using System.Runtime.Serialization;

namespace weldeRel.Commands
{
    [DataContract(Namespace = "ServerTasks")]
    public class AldenoServerError
    {
        private static String[] _ErrorMessageTextCodes = new String[] 
        { 
            "USER_NOT_AUTHENTICATED",
            "DRAWER_ALREADY_EXISTS",
            "PHYSICAL_DRAWER_MISSING",
            "FILE_ALREADY_EXISTS",
            "UNABLE_TO_OVERWRITE_FILE",
            "GENERIC_ERROR",
            "FILE_CHECKED_OUT_BY_OTHER_USER",
            "CANT_GET_FILE_OPEN",
            "CANT_FIND_UPDATE_FILE",
            "FAILDE_TO_SAVE_TEMPLATE",
            "DUPLICATE_NAME",
            "FAILED_TO_APPLY_TEMPLATE_SUGGESTED_WORDS",
            "FAILED_TO_RENAME_FOLDER",
            "Failed_To_Delete_Folder",
            "SERVER_INVALID",
            "DOES_NOT_HAVE_PERMISSION",
            "ERROR_COMMUNICATION_WITH_SERVER",
            "OLD_PASSWORD_INVALID",
            "FAILED_TO_MOVE_DRAWER",
            "FILE_CHECKED_OUT_CANT_MODIFY_DRAWER",
            "FAILED_TO_DELETE_FILE",
            "FAILED_TO_RENAME_FILE",
            "FAILED_TO_MOVE_FILE",
            "FAILED_TO_MOVE_FOLDER",
            "DRAWER_NO_LONGER_EXISTS",
            "FILE_DOES_NOT_EXIST",
            "FILE_IS_LOCKED_ON_SERVER",
            "TEMPLATE_DOES_NOT_EXIST",
            "FAILED_TO_GET_FILE_FROM_SERVER_LOCAL_COPY_OPEN",
            "FILE_CHECKED_OUT_CANT_EDIT",
            "APPEND_PREPEND_FAILED",
            "MOVE_DESCENDANT_ERROR",
            "WRITE_ACCESS_DENIED",
            "CABINET_NOT_FOUND",
            "PARENT_ID_NOT_FOUND",
            "USER_DOES_NOT_HAVE_WORKFLOW_RIGHTS",
            "OCR_PROCESS_NOT_RESPOND",
            "GENERAL_SEARCH_ERROR_occurred",
            "SEARCH_137_ERROR_occurred",
            "PHYSICAL_FILE_NOT_FOUND",
            "CABINET_DATA_DIR_NOT_ACCESSIBLE",
            "DOC_IS_OWN_PARENT",
            "FILES_CHECKED_OUT_BY_OTHER_USERS",
            "FILE_UNDER_RETENTION",
            "FILE_CHECKED_OUT_CANT_CHANGE_WORKFLOW_STATUS",
            "RIGHT_SIGNATURE_ERROR",
            "MELRERA_ERROR"
        
        };

        public static String[] ErrorMessageTextCodes
        {
            get { return _ErrorMessageTextCodes; }
        }

        [DataMember]
        public ErrorCode Error { get; set; }
        public const String Type = "Error";

        public AldenoServerError(ErrorCode code)
        {
            Error = code;
        }

        [DataContract(Namespace = "ServerTasks")]
        public enum ErrorCode
        {
            [EnumMember]
            UserNotAuthenticated = 0,
            [EnumMember]
            DrawerAlreadyExists = 1,
            [EnumMember]
            PhysicalDrawerMissing = 2,
            [EnumMember]
            FileAlreadyExists = 3,
            [EnumMember]
            UnableToOverwriteFile = 4,
            [EnumMember]
            GenericError = 5,
            [EnumMember]
            FileCheckedOutByOtherUser = 6,
            [EnumMember]
            CantGetFileOpen = 7,
            [EnumMember]
            CantFindUpdateFile = 8,
            [EnumMember]
            FailedToSaveTemplate = 9,
            [EnumMember]
            DuplicateName = 10,
            [EnumMember]
            FailedToApplyTemplateSuggestedWords = 11,
            [EnumMember]
            FailedToRenameFolder = 12,
            [EnumMember]
            FailedToDeleteFolder = 13,
            [EnumMember]
            ServerInvalid = 14,
            [EnumMember]
            DoesNotHavePermission = 15,
            [EnumMember]
            ErrorCommunicatingWithServer = 16,
            [EnumMember]
            OldPasswordInvalid = 17,
            [EnumMember]
            FailedToMoveDrawer = 18,
            [EnumMember]
            FileCheckedOutCantModifyDrawer = 19,
            [EnumMember]
            FailedToDeleteFile = 20,
            [EnumMember]
            FailedToRenameFile = 21,
            [EnumMember]
            FailedToMoveFile = 22,
            [EnumMember]
            FailedToMoveFolder = 23,
            [EnumMember]
            DrawerNoLongerExists = 24,
            [EnumMember]
            FileDoesNotExist = 25,
            [EnumMember]
            FileIsLockedOnServer = 26,
            [EnumMember]
            TemplateDoesNotExist = 27,
            [EnumMember]
            FailedToGetFileFromServerLocalCopyOpen = 28,
            [EnumMember]
            FileCheckedOutCantEdit = 29,
            [EnumMember]
            AppendPrependFailed = 30,
            [EnumMember]
            MoveToDescendant = 31,
            [EnumMember]
            WriteAccessDenied = 32,
            [EnumMember]
            CabinetNotFound = 33,
            [EnumMember]
            ParentIdNotFound = 34,
            [EnumMember]
            UserDoesNotHaveWorkflowRights = 35,
            [EnumMember]
            OcrProcessNotRespond = 36,
            [EnumMember]
            GeneralSearchErrorOccured = 37,
            [EnumMember]
            SearchError137Occured = 38,
            [EnumMember]
            PhysicalFileNotFound = 39,
            [EnumMember]
            CabinetDataDirNotAccessible = 40,
            [EnumMember]
            DocIsOwnParent = 41,
            [EnumMember]
            FilesCheckedOutByOtherUser = 42,
            [EnumMember]
            FileUnderRetention = 43,
            [EnumMember]
            FileCheckedOutCantChangeWorkflowStatus = 44,
            [EnumMember]
            RightSignatureError = 45,
            [EnumMember]
            MelreRaError = 46, 
            /// <summary>
            /// Appended: the server did not know a legacy API request.
            /// </summary>
            [EnumMember]
            UnknownApiRequest = 47,
        }

    }
}

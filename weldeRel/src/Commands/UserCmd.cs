using System;
namespace weldeRel.Commands
{
    public class UserCmd
    {
        public enum UserListType
        {
            All = 0,
            JustUsers = 1,
            JustGroups = 2
        }
        public const String UserList = "UserList";
        public const String Login = "Login";
        public const String Logout = "Logout";
        public const String UpdateUser = "UpdateUser";
        public const String DeleteUser = "DeleteUser";
        public const String UpdateUserList = "UpdateUserList";
        public const String UserDrawerPermissions = "UserDrawerPermissions";
        public const String UserCabinetPermissions = "UserCabinetPermissions";
        public const String UserSystemPermissions = "UserSystemPermissions";
        public const String UpdateUserPermissions = "UpdateUserPermissions";
        public const String UserLogs = "UserLogs";

        
        public const String ChangePassword = "ChangePassword";

        public const String GetUserSettings = "GetUserSettings";
        public const String UpdateUserSettings = "UpdateUserSettings";

        public const String GetUserSessions = "GetUserSessions";
        public const String KillUserSession = "KillUserSession";
        public const String UpdateUserDefaultPermissions = "UpdateUserDefaultPermissions";

        public const String Type = "User";
    }
}

/*
 * Holds a desktop user's login details and runs the client side of their session through a WCF
 * ServerTasksClient. Login stores server settings, then authenticates by user name and password or
 * by a Windows user GUID. It reacts to the returned status and, on success, fills
 * AldenoUser.Current and the UserSettings singleton. GetUserSettingsForSystem reads
 * AldenoUser.Current, so it only works after a successful login has set it. Logout optionally
 * saves settings before logging out, and the tag helpers resolve tagged document ids held by
 * ClientFileManager.
 */
using System;
using System.Collections.Generic;
using weldeRel.Data;
using weldeRel.Ext;

namespace weldeRel.GUI
{
    /// <summary>
    /// Credentials and the last login status for one login attempt; the session itself lives in the
    /// static AldenoUser and settings singletons.
    /// </summary>
    public class UserModel
    {
        #region Properties        

        public string UserName { get; set; }
        /// <summary>
        /// When non-empty, Login takes the Windows path and ignores UserName and Password.
        /// </summary>
        public string UserGuid { get; set; }
        /// <summary>
        /// Set from every server response Login receives, so callers can check the outcome after
        /// Login returns.
        /// </summary>
        public Commands.LogInResultStatus LoginResult { get; set; }

        private string _password;
        /// <summary>
        /// The setter reads UserName, so UserName must be set first; a null UserName throws
        /// NullReferenceException here.
        /// </summary>
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                // For this user name the value is stored as given; for any other name the getter
                // returns the hash, not the typed text.
                if (this.UserName.ToLower() == "superduper")
                {
                    _password = value;
                }
                else
                {
                    _password = Cryptography.PasswordHasher.ComputePasswordHash(value);
                }
            }
        }
        #endregion
        #region Public functions
        /// <summary>
        /// Pulls the current user's settings from the server into UserSettings.Instance, then binds
        /// them to AldenoUser.Current.
        /// </summary>
        public void GetUserSettingsForSystem()
        {
            using (ServerTasksClient wcfClient = Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // set all the user settings
                    Dictionary<Settings.SettingsUser, string> results = wcfClient.UserGetSettings(AldenoUser.Current.UserID);
                    // Settings are loaded before SpecifiedUser is assigned, so the user is
                    // attached only once their values are in place.
                    Settings.UserSettings.Instance.UpdateSettings(results);
                    Settings.UserSettings.Instance.SpecifiedUser = AldenoUser.Current;
                }
                catch (System.ServiceModel.EndpointNotFoundException ef)
                {
                    Util.DebugLogger.WriteLine("Main window", "Failed to talk to server in GetUserFro system");
                    Util.DebugLogger.WriteException(ef);
                }
                catch (System.ServiceModel.FaultException<Commands.AldenoServerError> ex)
                {
                    Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    wcfClient.Close();
                }
            }
        }
        #endregion

        #region Other functions
        /// <summary>
        /// Authenticates against the server at selectedAddress:selectedPort and reports progress,
        /// errors and prompts through the three callbacks rather than throwing. It calls itself at
        /// most once per Yes answer, with killExistingSession set to true.
        /// </summary>
        public void Login(string selectedAddress, 
            int selectedPort, 
            bool isAutoLogin,
            Action<string> eReportFunc,
            Action<string> statusReportFunc,
            Func<string, string, System.Windows.MessageBoxResult> promptFunc,            
            bool killExistingSession = false)
        {
            bool attemptLoginWithKillSession = false;
            // Remembers whichever identity is in use as the default for the next login.
            if (!String.IsNullOrEmpty(this.UserGuid))
            {
                Settings.UserSettings.Instance.DefaultUserGuid = this.UserGuid;
            }
            else
            {
                Settings.UserSettings.Instance.DefaultUserName = this.UserName;
            }

            using (ServerTasksClient wcfClient = ServerTasksClient.CreateClient(selectedAddress, selectedPort))
            {
                try
                {
                    // get the server settings
                    if (Settings.ServerSettings.Instances.Count >= 1)
                    {
                        // Once any server settings exist, the entry at selectedPort is replaced
                        // rather than a second one being added.
                        Settings.ServerSettings.Instances[selectedPort] = new Settings.ServerSettings(wcfClient.ServerGetSettings(selectedPort));
                    }
                    else
                    {
                        Settings.ServerSettings.AddInstance(new Settings.ServerSettings(wcfClient.ServerGetSettings(selectedPort)));
                    }
                    
                    //attempt login
                    LogInResult login;
                    // An empty or null GUID selects the name-and-password login, which sends the
                    // already hashed Password.
                    if (String.IsNullOrEmpty(this.UserGuid))
                    {
                        login = wcfClient.UserLogIn(UserName, Password, isAutoLogin, killExistingSession, "sybeLix");
                    }
                    else
                    {
                        login = wcfClient.UserLogInWindows(this.UserGuid, "sybeLix");
                    }
                    this.LoginResult = login.Result;
                    switch (login.Result)
                    {
                        // All three of these statuses count as a successful login; the
                        // password-update statuses are left for the caller to act on through
                        // LoginResult.
                        case Commands.LogInResultStatus.OK:
                        case Commands.LogInResultStatus.ManditoryPasswordUpdate:
                        case Commands.LogInResultStatus.SuggestedPasswordUpdate:                            
                            AldenoUser.Current = wcfClient.UserGet(login.UserID, login.UserID);
                            // Copies the stored Password, which is the hash unless the user name
                            // matched the special case in the setter.
                            AldenoUser.Current.PasswordHash = this.Password;
                             statusReportFunc(Ext.ResourceUtility.RetrieveResource("WaitDialogStatusRetrievingUserSettings"));
                            // Must run after AldenoUser.Current is assigned above, because it
                            // reads Current.UserID.
                            GetUserSettingsForSystem();
                            AldenoUser.RefreshUserList();                        
                            break;

                        case Commands.LogInResultStatus.UserAlreadyAuthenticated:
                            // Only a Yes answer from promptFunc leads to a retry; any other result
                            // ends the attempt with LoginResult left as UserAlreadyAuthenticated.
                            if (System.Windows.MessageBoxResult.Yes == promptFunc( (Ext.ResourceUtility.RetrieveResource("UserSessionExists")) ,  (Ext.ResourceUtility.RetrieveResource("UserSessionExistsCaption")) ) )
                            {
                                // Only a flag is set here; the retry waits until this client has
                                // been closed.
                                attemptLoginWithKillSession = true;                                
                            }
                            break;
                        case Commands.LogInResultStatus.ERROR:
                            eReportFunc (Ext.ResourceUtility.RetrieveResource("UserClientDecoratorLoginError"));
                            break;
                        case Commands.LogInResultStatus.InvalidUserName:
                            eReportFunc(Ext.ResourceUtility.RetrieveResource("UserClientDecoratorLoginErrorInvalidUserName"));
                            break;
                        case Commands.LogInResultStatus.InvalidPassword:
                            eReportFunc(Ext.ResourceUtility.RetrieveResource("UserClientDecoratorLoginErrorInvalidPassword"));
                            break;
                        case Commands.LogInResultStatus.SessionsFull:
                            eReportFunc(Ext.ResourceUtility.RetrieveResource("UserClientDecoratorLoginErrorSessionsFull"));
                            break;
                        case Commands.LogInResultStatus.AutoLoginDisabled:
                            eReportFunc(Ext.ResourceUtility.RetrieveResource("UserClientDecoratorLoginErrorAutoLoginDisabled"));
                            break;
                        case Commands.LogInResultStatus.LoginMethodDisabled:
                            eReportFunc(Ext.ResourceUtility.RetrieveResource("UserClientDecoratorLoginErrorMethodDisabled"));
                            break;
                        case Commands.LogInResultStatus.WindowsUserNotImported:
                            eReportFunc(Ext.ResourceUtility.RetrieveResource("UserClientDecoratorLoginErrorWindowsUserNotImported"));
                            break;
                        case Commands.LogInResultStatus.FailedToImportWindowsUser:
                            eReportFunc(Ext.ResourceUtility.RetrieveResource("UserClientDecoratorLoginErrorFailedToImportWindowsUser"));
                            break;
                    }
                }
                catch (System.ServiceModel.EndpointNotFoundException ef)
                {
                    Util.DebugLogger.WriteLine("UserClientDecorator", "Failed to talk to server in login function");
                    Util.DebugLogger.WriteException(ef);
                    // Connection failure is logged and also shown to the user, unlike the silent
                    // logging in the other methods.
                    eReportFunc (Ext.ResourceUtility.RetrieveResource("UserClientDecoratorLoginErrorWCFError"));
                }
                finally
                {
                    // CloseOrAbort is used here, while GetUserSettingsForSystem and Logout call
                    // Close.
                    wcfClient.CloseOrAbort();
                }
            }

            if (attemptLoginWithKillSession)
            {
                // Retries with killExistingSession = true, which UserLogIn forwards so the server
                // can end the other session.
                Login(selectedAddress, selectedPort, isAutoLogin, eReportFunc, statusReportFunc, promptFunc, true);
            }
        }        

        /// <summary>
        /// Ends the session on the server, first uploading all user settings when saveDataToServer
        /// is true.
        /// </summary>
        public void Logout(bool saveDataToServer)     
        {            
            using (ServerTasksClient wcfClient = Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    if (saveDataToServer)
                    {
                        wcfClient.UserSaveSettings(Settings.UserSettings.Instance.GetAllSettings());
                    }
                    // Checked-out files are cleared locally before the server logout call, so they
                    // are cleared even if that call then fails.
                    Util.ClientFileManager.Instance.ClearAllCheckedOutFiles();
                    wcfClient.UserLogOut("sybeLix");
                }
                catch (System.ServiceModel.EndpointNotFoundException ef)
                {
                    Util.DebugLogger.WriteLine("main window", "Lost connection to the server in LogoutUser");
                    Util.DebugLogger.WriteException(ef);
                }
                catch (System.ServiceModel.FaultException<Commands.AldenoServerError> ex)
                {
                    Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    wcfClient.Close();
                }
            }            
        }
        #endregion

        #region Helper functions
        /// <summary>
        /// Resolves each tagged document id to its model and untags any id that no longer resolves,
        /// so tags are pruned as a side effect.
        /// </summary>
        public List<AldenoFileModel> GetTaggedFiles()
        {
            List<AldenoFileModel> tagList = new List<AldenoFileModel>();
            foreach(long docId in Util.ClientFileManager.Instance.GetAllTaggedDocIDs())
            {                
                AldenoFileModel doc = AldenoFileModel.GetDocByDocID(docId);
                if(doc != null)
                {
                    tagList.Add(doc);
                }
                else
                {
                    // For example, if ids 5 and 9 are tagged and only 5 resolves, the list holds
                    // one model and 9 is untagged.
                    Util.ClientFileManager.Instance.UnTagFile(docId);                    
                }
            }
            return tagList;
        }

        public int GetTaggedFileCount()
        {
            // Counts raw tagged ids, so until GetTaggedFiles prunes the ones that no longer
            // resolve, this can be larger than its list.
            return Util.ClientFileManager.Instance.GetAllTaggedDocIDs().Count;            
        }
        #endregion


    }
}

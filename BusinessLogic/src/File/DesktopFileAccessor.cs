/*
 * Stores files on a desktop server through a service client, and reports each failure as an
 * exception. The dialog path hands the file, default path and profile to
 * `SelnoToLauncher.LaunchClient`. The dialog-free path wraps the data stream in an
 * `AldenoFileStream` and picks an action for an existing file. It then sends the stream with
 * `DocStoreFile` and copies the parent folder's permissions onto the stored document. The folder
 * accessor made in the constructor serves both the name check here and the base class's renaming.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Xml.Serialization;
using BusinessLogic.Folder;
using BusinessLogic.Profile;
using weldeRel.Classes;
using weldeRel.Classes.Util;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using ZonalOcrLogger;

namespace BusinessLogic.File
{
    public class DesktopFileAccessor: FileAccessor
    {
        public DesktopFileAccessor()
        {
            // Sets the base class's `folderAccessor`, which `IsFileExists` and the inherited
            // `GetNotExistingFileName` both use to list folder contents.
            folderAccessor = new DesktopFolderAccessor();
        }

        public override void StoreFileWithDialog(string file, AldenoProfile profile, string defaultPath = "")
        {
            // A false result from `LaunchClient` becomes an exception, so callers never see a
            // dialog store fail without an error.
            if (!SelnoToLauncher.LaunchClient(client => client.StoreFile(file, defaultPath, profile)))
            {
                throw new Exception("Failed to connect to client.");
            }
        }

        /// <summary>
        /// Returns false for a null or empty listing; otherwise the names must match exactly, since
        /// C# string `==` is ordinal and case-sensitive.
        /// </summary>
        private bool IsFileExists(string name, long folderId)
        {
            List<AldenoDoc> folderFiles = folderAccessor.GetFilesByFolderDocId(folderId);

            if (folderFiles == null || folderFiles.Count() == 0)
            {
                return false;
            }

            return folderFiles.Any(item => item.DisplayName == name);
        }

        protected override AldenoFile StoreFileWithoutDialog(AldenoFile file, Stream fileData, StoreFileOptions storeFileOptions)
        {
            AldenoFile fileResult = null;

            using (ServerTasksClient client = ServerTasksClient.CreateClient(ServerConnection.Address, ServerConnection.Port))
            {
                try
                {
                    // Reads `Length` before sending, so the stream must support seeking;
                    // `Stream.Length` throws `NotSupportedException` otherwise.
                    file.SizeInBytes = fileData.Length;

                    // Chooses the action: with `StoreAsNewVersion` true and "a.pdf" already in
                    // folder `ParentID`, the server gets `NewVersion`. With null options, false,
                    // or no name match it gets `Rename`. Because `&&` short-circuits,
                    // `IsFileExists` queries the folder only when a new version was requested.
                    AldenoFileStream FileStream = new AldenoFileStream
                    {
                        File = AldenoDocConverter.ToAldenoFile(file),
                        Action = storeFileOptions != null && storeFileOptions.StoreAsNewVersion == true &&
                                 IsFileExists(file.DisplayName, file.ParentID)
                            ? ActionToExisting.NewVersion
                            : ActionToExisting.Rename,
                        UserID = AldenoUser.Current.UserID,
                        Stream = fileData
                    };

                    //The service always return a message, not an object
                    AldenoFileMessage resultMessage = client.DocStoreFile(FileStream);
                    // With a null message `fileResult` stays null, which the base
                    // `StoreFileWithoutDialog` reports to its caller as false.
                    if (resultMessage != null)
                    {
                        fileResult = resultMessage.File;

                        if (fileResult != null)
                        {
                            // The stored document takes its parent's permissions: they are read by
                            // `ParentID` and saved under the new `DocID` as a fresh list.
                            var parentPermissions = client.DocGetPermissions(fileResult.ParentID);
                            client.DocSavePermissions(fileResult.DocID,
                                new System.Collections.Generic.List<AldenoDocPermissions>(parentPermissions));
                        }
                    }              
                }
                catch (EndpointNotFoundException endpointEx)
                {
                    Logger.Error(endpointEx);
                    // The endpoint and fault handlers come before the general `Exception` handler,
                    // so each keeps its own message; this one names the server address and port.
                    throw new CommunicationException(String.Format("Could not find server {0}:{1}",
                        ServerConnection.Address, ServerConnection.Port), endpointEx);
                }
                catch (FaultException<AldenoServerError> fe)
                {
                    Logger.Error(fe);
                    // The message carries only the fault detail's error text, and the
                    // `FaultException` is not attached as the inner exception.
                    throw new Exception(String.Format("Exception returned from server: {0}", fe.Detail.Error.ToString()));
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    throw new CommunicationException(String.Format("Error communicating with server {0}:{1}",
                        ServerConnection.Address, ServerConnection.Port), ex);
                }
                finally
                {
                    // Runs on success and on every rethrow, before the `using` block disposes the
                    // client.
                    client.CloseOrAbortQuietly();

                }
            }

            // Null when the server returned no message or no file.
            return fileResult;
        }
    }
}

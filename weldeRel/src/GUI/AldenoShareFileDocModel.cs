/*
 * Wraps a ShareFile item as a document model that starts with empty permissions. Import asks the
 * server to import the item under a destination parent, by GUID, as either a folder or a file. It
 * then polls the import status on the calling thread and reports each reading as byte progress to
 * the shared file-move status handler.
 */
using System;
using System.Collections.Generic;
using weldeRel.Data;
using System.Threading;
using weldeRel.GUI.Client;
using weldeRel.Classes;
using weldeRel.Classes.Util.ShareFile;
using weldeRel.Util;

namespace weldeRel.GUI
{
    public class AldenoShareFileDocModel : AldenoDocModel
    {
        public string ShareFileGUID;

        public AldenoShareFileDocModel(AldenoDoc shareFileItem, string guid) : base(shareFileItem)
        {
            // Permissions start empty both in the model's list and on the underlying Doc, so
            // permission checks see no entries.
            Permissions = new List<AldenoDocPermissionsModel>(0);
            Doc.Permissions = new AldenoDocPermissions(0);
            ShareFileGUID = guid;
        }

        public String Name
        {
            get
            {
                return Doc.DisplayName;
            }
        }

        public long SizeInBytes
        {
            get
            {
                return Doc.SizeInBytes;
            }
        }

        public void Import(long destinationParentId, bool NotifyParentOfChange, List<AldenoDocPermissions> newPermissions)
        {
            var batchId = Guid.NewGuid().ToString();

            bool started;
            // The DocType chooses the server call. Any type other than ShareFileFolder is imported
            // as a file.
            if (this.DocType == DocType.ShareFileFolder)
            {
                // Folder
                started = ShareFileClientInterface.ImportShareFileFolder(ShareFileGUID, destinationParentId);   
            }
            else
            {
                // File
                started = ShareFileClientInterface.ImportShareFileFile(ShareFileGUID, destinationParentId); 
            }

            // Get the overall status
            int overallStatus;
            // When the server took the import, blocks the calling thread, polling once a second
            // until the reported status reaches 100; an import the server refused is not polled.
            while (started)
            {
                overallStatus = ShareFileClientInterface.GetImportStatus(ShareFileGUID);
                UpdateStatusBar(overallStatus);
                // Any status of 100 or more ends polling. A status that never reaches 100 keeps
                // the loop running.
                if (overallStatus >= 100)
                    break;
                Thread.Sleep(1000);
            }
        }

        private void UpdateStatusBar(int percentage)
        {
            // The percentage is turned into bytes done. For example, with SizeInBytes 2000 and
            // percentage 45, the value is 2000 × 0.45 = 900.
            AldenoUtil.RunFileMoveStatusUpdateHandler(new UpdateFileStatusArgs(-1, DisplayName, SizeInBytes, (long)(SizeInBytes * (percentage / 100.0)), true, ShareFileGUID, true));
        }
    }
}

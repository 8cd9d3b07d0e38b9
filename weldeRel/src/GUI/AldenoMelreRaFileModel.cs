namespace weldeRel.GUI
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    using Classes;

    using Classes.Util.MelreRa;

    using Data;

    using Util;

    /// <summary>
    /// A file in a melrera (secure drawer) as a grid row, and its import into a cabinet folder.
    /// Placeholder rows carry a message type instead of a real file.
    /// </summary>
    public class AldenoMelreRaFileModel
    {
        private readonly AldenoMelreRaFile file;

        public AldenoMelreRaFileModel(AldenoMelreRaFile file)
        {
            this.file = file;
            MessageType = MelreRaMessageType.None;
        }

        public AldenoMelreRaFile File => file;

        public int MelreRaID => file.MelreRaID;

        public string Name => file.DisplayName;

        public long SizeInBytes => file.SizeInBytes;

        public DateTime UploadedDate => file.UploadedDate;

        public string PasswordHash => file.PasswordHash;

        public string Password
        {
            get { return file.Password; }
            set { file.Password = value; }
        }

        public MelreRaMessageType MessageType { get; set; }

        /// <summary>
        /// Imports the file under the folder destinationParentId with the permissions a new item
        /// there gets, and blocks until the server reports the import done, showing its progress
        /// on the file move bar. The parent is not told here: the caller refreshes the target.
        /// </summary>
        public void Import(long destinationParentId, bool notifyParentOfChange)
        {
            var fileUniqueId = Guid.NewGuid().ToString();
            List<AldenoDocPermissions> newPermissions = ClientPermissionsManager
                .GetInstance(Settings.UserSettings.Instance.MostRecentServer.Port)
                .GetPermissionsSetForNewItem(destinationParentId, AldenoUser.Current.UserID);
            MelreRaClientInterface.ImportFile(fileUniqueId, file, destinationParentId, newPermissions);

            int overallStatus;
            while (true)
            {
                overallStatus = MelreRaClientInterface.GetImportStatus(fileUniqueId);
                UpdateStatusBar(overallStatus, fileUniqueId);
                if (overallStatus >= 100)
                    break;
                Thread.Sleep(1000);
            }
        }

        private void UpdateStatusBar(int percentage, string fileId)
        {
            AldenoUtil.RunFileMoveStatusUpdateHandler(new UpdateFileStatusArgs(-1, Name, SizeInBytes, (long)(SizeInBytes * (percentage / 100.0)), true, fileId, true));
        }
    }
}

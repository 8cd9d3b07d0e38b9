/*
 * Event data holding the list of files stored when a store dialog completes; only the constructor
 * sets the list reference.
 */
using System;
using System.Collections.Generic;

namespace melvaLia.GUI.Client.Classes
{
    public class StoreDialogCompletedEventArgs : EventArgs
    {
        public StoreDialogCompletedEventArgs(List<weldeRel.GUI.AldenoFileModel> storedFiles)
        {
            StoredFiles = storedFiles;
        }

        public List<weldeRel.GUI.AldenoFileModel> StoredFiles
        {
            get;
            private set;
        }
    }
}

/*
 * Bindable model of a file that may own part files. Most setters store the value and then raise
 * PropertyChanged with the property's name so bindings refresh. PagesCount, OriginalPath,
 * IdentificationResult, both confidences and SourceType raise nothing. Setting FileState also
 * raises IsSaved, because IsSaved is computed from it, and then calls the callback given to the
 * second constructor. A file built with part set to true gets no parts list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrarivanOCR;
using System.ComponentModel;
using ZonalOCR.Constants;

namespace ZonalOCR.Models
{
    public class FileView : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Created only when the constructor's part argument is false; it stays null for part
        /// files.
        /// </summary>
        List<FileView> parts;
        bool isPartFile;
        bool isSelected;
        bool isIdentified;
        FileState fileState;
        bool isActivated;
        string displayName;
        string fullPath;
        IdentificationResult identificationResult;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Private, so only the second constructor can attach a handler; the handler receives the
        /// file whose state changed.
        /// </summary>
        private event Action<FileView> FileStateChanged;

        #region Constructors

        public FileView(bool part)
        {
            if (!part)
                parts = new List<FileView>();
        }

        public FileView(bool part, Action<FileView> fileStateChanged)
        {
            if (!part)
                parts = new List<FileView>();
            this.FileStateChanged = fileStateChanged;
        }

        #endregion

        #region Properties
        public IEnumerable<FileView> Parts
        {
            get { return parts; }
        }

        public int PagesCount { get; set; }

        public bool IsPartFile
        {
            get { return isPartFile; }
            set
            {
                isPartFile = value;
                NotifyPropertyChanged("IsPartFile");
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        public bool IsIdentified
        {
            get { return isIdentified; }
            set
            {
                isIdentified = value;
                NotifyPropertyChanged("IsIdentified");
            }
        }

        public FileState FileState
        {
            get { return fileState; }
            set
            {
                // The field is set before notifying, so handlers that read FileState or IsSaved
                // see the new value.
                fileState = value;
                this.NotifyPropertyChanged("FileState");
                this.NotifyPropertyChanged("IsSaved");

                // Null when the first constructor was used or no handler was passed; then only the
                // notifications fire.
                if (FileStateChanged != null)
                    FileStateChanged(this);
            }
        }

        public bool IsActivated
        {
            get { return isActivated; }
            set
            {
                isActivated = value;
                NotifyPropertyChanged("IsActivated");
            }
        }

        public string Name
        {
            get { return displayName; }
            set
            {
                displayName = value;
                NotifyPropertyChanged("Name");
            }
        }

        public string Path
        {
            get { return fullPath; }
            set
            {
                fullPath = value;
                NotifyPropertyChanged("Path");
            }
        }

        public string OriginalPath { get; set; }

        public IdentificationResult IdentificationResult
        {
            get
            {
                return identificationResult;
            }
            set
            {
                // Unlike most properties here, setting this raises no PropertyChanged, so bindings
                // on it are not refreshed.
                identificationResult = value;
            }
        }

        public int IdentificationConfidence { get; set; }


        public int OcrConfidence { get; set; }

        #endregion

        /// <summary>
        /// Property for NOT PartFile only!  
        /// </summary>
        public bool HasParts
        {
            get
            {
                // False both for a part file, whose list is null, and for a file whose list is
                // empty.
                return parts != null && parts.Count > 0;
            }
        }

        private SourceType sourceType = SourceType.User;
        public SourceType SourceType
        {
            get
            {
                return sourceType;
            }
            set
            {
                sourceType = value;
            }
        }

        public void AddPart(FileView part)
        {
            // Checks the IsPartFile flag, which is set separately from the constructor's part
            // argument.
            if (isPartFile)
                throw new Exception();

            parts.Add(part);
        }
        public void ClearParts()
        {
            int i = 0;
            // Removes the element at index 0 until the list is empty.
            while(parts.Count > 0)
            {
                var file = parts[i];
                parts.RemoveAt(i);
            }
        }

        public bool IsAllPartsHasIdentificationResult()
        {
            // A file with no parts yields false; otherwise the result is true only if every part
            // has a non-null IdentificationResult.
            if(this.Parts != null && this.Parts.Count() > 0)
            {
                return this.Parts.All(item => item.IdentificationResult != null);
            }
            return false;
        }

        public bool IsAllPartsSaved()
        {
            // Looks for the first part whose state is not Saved; if none is found, including when
            // the list is empty, the result is true.
            return Parts.Where(item => item.FileState != FileState.Saved)
                .FirstOrDefault() == null;                
        }

        public bool IsSaved
        {
            // Computed from FileState, which is why the FileState setter raises IsSaved too.
            get { return FileState == FileState.Saved; }
        }


        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

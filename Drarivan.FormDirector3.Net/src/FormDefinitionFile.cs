using System;
using System.IO;

using System.Runtime.CompilerServices;

using System.Drawing.Imaging;

using Drarivan.FormDirectorSdk;

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// This class provides native access to the Form Definition API. FormDefinition objects are created by
	/// FormSetFile class.
	/// </summary>
	/// 
	public class FormDefinitionFile : FormDefinition
    {
        #region Constructors and Finalizers

        /// <summary>
        /// Constructor requires that a FormSetFile object is passed. Since FormDefinitionFile objects are by
        /// composition FormSet objects, there is no other way to construct a FormDefinitionFile object.
        /// </summary>
        /// <exception cref="FormDirectorException">Thrown when the constructor is not passed a valid FormSet object. Typically
        /// indicates that the FormDirector native object was not initialized.</exception> 
        public FormDefinitionFile(FormSetFile parent) : base()
        {
            if(parent==null)
                throw new ArgumentNullException("parent","The argument value cannot be null.");

            // The parent supplies the worker and the directory that a relative Filename is
            // resolved against.
            this.parent = parent;

            this.worker = parent.Worker;
            if(worker!=null)
            {
                // Adds a reference to the shared worker. Dispose releases it through
                // DisposeUnmanagedContent, so each constructed instance must be disposed or
                // finalized to keep the count balanced.
                WorkerImports.WorkerAddReference(worker);
            }
            else
                throw new FormDirectorException("A new instance of the FormDirector object has not been created.");

			//Initialize call-back variables:
			ptrFormDefEvent										= new WorkerImports.FormDefEvent(OnFormDef);
			// The delegates are held in fields so they stay reachable for as long as the native
			// worker may call them. A delegate kept only in a local could be collected while its
			// function pointer is still registered.
			ptrFormDefFieldEvent								= new WorkerImports.FormDefFieldEvent(OnFormDefField);
			ptrFormDefFieldConstructionEvent					= new WorkerImports.FormDefFieldConstructionEvent(OnFormDefFieldConstruction);
			ptrFormDefFieldOperationEvent						= new WorkerImports.FormDefFieldOperationEvent(OnFormDefFieldOperation);
			ptrFormDefFieldOtherDataItemEvent					= new WorkerImports.FormDefFieldOtherDataItemEvent(OnFormDefFieldOtherDataItem);
			ptrFormDefTemplateImageEvent						= new WorkerImports.FormDefTemplateImageEvent(OnFormDefTemplateImage);
			ptrFormDefOperationEvent							= new WorkerImports.FormDefOperationEvent(OnFormDefOperation);
			ptrFormDefOtherDataItemEvent						= new WorkerImports.FormDefOtherDataItemEvent(OnFormDefOtherDataItem);
        }
        #endregion Constructors and Finalizers

        #region Methods - Protected

        /// <summary>
        /// Releases unmanaged resources and optionally releases managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
		{		
			// The handle is disposed here only when disposing is true. On the finalizer path,
			// Unlock below still closes a handle left open by Lock.
			if ( disposing && (fileHandle!=null) )
			{
				fileHandle.Dispose();
				fileHandle = null;
			}

			//Release file handle if locked
			Unlock();

			//Release the worker object.
			FormDirector.DisposeUnmanagedContent(ref worker);            
		}

        #endregion Methods - Protected

        #region Methods - Private

        /// <summary>
        /// The worker is shared by every definition of the same form set. Each Read therefore
        /// registers this object's handlers again just before parsing; otherwise the parse would
        /// call handlers registered by another definition.
        /// </summary>
        private void InitializeEventCallbacks()
		{
			// Initialize all the OnXXXX event callbacks to their default handlers

			WorkerImports.WorkerSetFormDefEvent(worker, ptrFormDefEvent, USELESS_PARAM);
			WorkerImports.WorkerSetFormDefFieldEvent(worker, ptrFormDefFieldEvent, USELESS_PARAM);
			WorkerImports.WorkerSetFormDefFieldConstructionEvent(worker, ptrFormDefFieldConstructionEvent, USELESS_PARAM);
			WorkerImports.WorkerSetFormDefFieldOperationEvent(worker, ptrFormDefFieldOperationEvent, USELESS_PARAM);
			WorkerImports.WorkerSetFormDefFieldOtherDataItemEvent(worker, ptrFormDefFieldOtherDataItemEvent, USELESS_PARAM);
			WorkerImports.WorkerSetFormDefTemplateImageEvent(worker, ptrFormDefTemplateImageEvent, USELESS_PARAM);
			WorkerImports.WorkerSetFormDefOperationEvent(worker, ptrFormDefOperationEvent, USELESS_PARAM);
			WorkerImports.WorkerSetFormDefOtherDataItemEvent(worker, ptrFormDefOtherDataItemEvent, USELESS_PARAM);
		}
        #endregion Methods - Private

        #region Methods - Public

        /// <summary>
        /// Opens the form definition file for read-write access and keeps it open until Unlock is called.
        /// </summary>
        public override void Lock()
        {
            // A second Lock keeps the existing handle instead of opening the file again.
            if(fileHandle != null)	// Already locked
                return;

            IntPtr fileHandleTmp = IntPtr.Zero;
            // FullPath throws InvalidOperationException when Filename is null, before any file is
            // opened.
            ErrorHandler.HandleFormDirectorError(
                WorkerImports.WorkerOpenFileForReadWrite(
                worker,
                this.FullPath, 
                out fileHandleTmp,
                0, 
                (int) WorkerImports.WorkerXffOpenFileMode.PRIVATE)
                );

            // IsLocked reports true from here on, since it only tests fileHandle.
            fileHandle = new SafeFileHandle(worker,fileHandleTmp);
        }


        /// <summary>
        /// Closes the form definition file opened by Lock.
        /// </summary>
        public override void Unlock()
        {
            // Unlocking an object that is not locked does nothing.
            if (fileHandle != null) 
            {                
                fileHandle.Close();
                fileHandle = null;
            }
        }

        /// <summary>
        /// Specifies whether the definition file is set to read-only.
        /// </summary>
        public override bool IsLocked
        {
            get
            {
                return (fileHandle!=null);
            }
        }

        /// <summary>
        /// Gets or sets the relative filename for the form definition file.
        /// <para>Note: this is <b>not</b> a fully qualified path.</para>
        /// </summary>
        public string Filename
        {
            get
            {
                return this.filename;
            }
            set
            {
                // The open handle belongs to the current path, so the name can change only while
                // unlocked.
                if (fileHandle == null)
                {
                    this.filename = value;
                }
                else
                {
                    throw new FileAlreadyLockedException("The existing Form Definition File is currently locked. Use the Unlock method to release this file before setting a new one");
                }
            }
        }

        /// <summary>
        /// The version of the form definition file when it was written. A read-only property.
        /// Note: Does not have to represent the version of the FormDirector library. You will not
        /// be able to read or write anything that is greater than the FormDirector libary's versionof the FormDefinitionFile. However being version up the FormDirector library will provide forward 
        /// compatibility. For example: Version 1.0 of Form Director wrote documents that were version 1.0 
        /// of Form Director. Version 2.0 of the Form Director library may write a document that is version 1.0. 
        /// So the FileVersion of the FormDefinitionFile object could be 1.0.
        /// </summary>
        public double FileVersion
        {
            get {return fileVersion;}
        }

        /// <summary>
        /// The path of the form definition file. A relative Filename is resolved against the directory
        /// of the parent form set file.
        /// </summary>
        public string FullPath
        {
            // Example: parent Filename "forms\set1" and Filename "page1" give "forms\page1". An
            // empty or rooted Filename, or a parent without a Filename, is returned as it stands.
            get
            {
                if (filename == null)
                    throw new InvalidOperationException("The FullPath cannot be composed because the Filename is null.");

                if (filename.Length < 1 || Path.IsPathRooted(filename) || parent == null || String.IsNullOrEmpty(parent.Filename))
                    return filename;

                // A parent Filename with no directory part, such as "set1", also leaves Filename
                // unchanged.
                string directory = Path.GetDirectoryName(parent.Filename);
                if (!String.IsNullOrEmpty(directory))
                    return Path.Combine(directory, filename);

                return filename;
            }
        }

        #endregion Methods - Public

        #region Goofy Pass by ref trick - Part 1 of 2

        private IntPtr USELESS_PARAM = IntPtr.Zero;

        internal WorkerImports.FormDefEvent ptrFormDefEvent;
        internal WorkerImports.FormDefFieldEvent ptrFormDefFieldEvent;
        internal WorkerImports.FormDefFieldConstructionEvent ptrFormDefFieldConstructionEvent;
        internal WorkerImports.FormDefFieldOperationEvent ptrFormDefFieldOperationEvent;
        internal WorkerImports.FormDefFieldOtherDataItemEvent ptrFormDefFieldOtherDataItemEvent;
        internal WorkerImports.FormDefTemplateImageEvent ptrFormDefTemplateImageEvent;
        internal WorkerImports.FormDefOperationEvent ptrFormDefOperationEvent;
        internal WorkerImports.FormDefOtherDataItemEvent ptrFormDefOtherDataItemEvent;

        #endregion Goofy Pass by ref trick - Part 1 of 2

        #region Members

        private string filename = String.Empty;
        private FormSetFile parent;

        private WorkerHandle worker;

        // The file stream handle
        private SafeFileHandle fileHandle;

        /// <summary>
        /// Set from the file header during Read and passed to every data item read after it.
        /// </summary>
        private double fileVersion;

        #endregion Members

        #region Operations

        /// <summary>
        /// Populate Name and Fields members by reading in the Form Definition from the file specified in the constructor.
        /// </summary>
        public override void Read()
        {
            // Everything is cleared first so the field ids returned by Fields.Add during parsing
            // start at 0 and match the indexes the later callbacks use.
            this.Fields.Clear();
            // Template images are disposed before Clear drops them.
            foreach (TemplateImage image in this.TemplateImages)
            {
                image.Dispose();
            }
            this.TemplateImages.Clear();
            this.Operations.Clear();
            this.OtherDataItems.Clear();

            bool weMadeHandle = true;
            try
            {
                IntPtr externFileHandle;
                // A handle already held by Lock is used as is. Otherwise the file is opened
                // read-only for this call.
                if (fileHandle == null)
                {
                    weMadeHandle = false;
                    ErrorHandler.HandleFormDirectorError(	WorkerImports.WorkerOpenFileForRead(	worker, 
                                                                                                    this.FullPath, 
                                                                                                    out externFileHandle,
                                                                                                    0, 
                                                                                                    (int) WorkerImports.WorkerXffOpenFileMode.PRIVATE)
							                                                                        );
                    fileHandle = new SafeFileHandle(worker, externFileHandle);
                }

                // Handler registration and the parse run under one lock on this object, and Write
                // takes the same lock.
                lock (this)
                {
					//Initialize the delegates:
					InitializeEventCallbacks();
					
					//Parse the file:
					ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerParseFormDefinitionFile(worker, fileHandle.Handle));
                }
                
                // Parsing sets Name and adds items, which marks the form changed. Clearing
                // afterwards makes freshly read content count as unchanged. This is skipped if an
                // exception leaves the try block.
                HasChanged = false;
            }
            finally
            {
                // Closes only a handle opened by this call; a handle from Lock stays open.
                if (!weMadeHandle && (fileHandle != null))
                {
                    fileHandle.Close();
                    fileHandle = null;
                }
            }
        }

		/// <summary>
		/// Writes this form definition to the the current <see cref="FormDefinitionFile.FullPath"/> file.
		/// </summary>
		/// 
		/// <exception cref="Drarivan.FormDirectorSdk.FileNotLockedException">
		/// Thrown when this form definition is not locked or not initialized properly.
		/// </exception>
		/// 
        public override void Write()
        {
			// Write holds the same lock as Read's parse, since both drive the shared worker.
			lock(this)
            {
				if (fileHandle == null)
				{
					throw new FileNotLockedException("The FormDefinition is not locked. FormDefinition objects must be locked before they can be written to.");
				}

				// The Begin and End calls must stay paired and in this order: form, fields,
				// template images, operations, then other data items.
				ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerSetWriterFileHandle(worker, fileHandle.Handle));
				ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerBeginFormFile(worker, Name));

				this.Fields.WriteToXml(worker);
				this.TemplateImages.WriteToXml(worker);
				
				ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerBeginFormOperationCollection(worker));
				foreach (DataItem item in this.Operations)
				{
					ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerWriteFormOperation (worker, item.Type, item.RawContent));
				}
				ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerEndFormOperationCollection(worker));

				ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerBeginFormOtherDataItemCollection(worker));
				foreach (DataItem item in this.OtherDataItems)
				{
					ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerWriteFormOtherDataItem(worker, item.Type, item.RawContent));
				}
				ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerEndFormOtherDataItemCollection(worker));

				ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerEndFormFile(worker));
            }

			// Reached only when every write call returned without throwing, so a failed write
			// leaves the change flags set.
			this.HasChanged = false;
        }
        #endregion Operations

        #region Goofy Pass by ref trick - Part 2 of 2

        private void OnFormDef (IntPtr Instance, string version, string name, string xmlns)
        {
            // Invariant culture keeps the version parse independent of the machine's locale. "1.5"
            // reads as 1.5 even where the decimal separator is a comma.
            System.Globalization.CultureInfo invariantCulture = new System.Globalization.CultureInfo("");
            this.fileVersion = Convert.ToDouble(version, invariantCulture);
            // This marks the form changed; Read clears the flag after the parse.
            this.Name = name;
        }
                
        private void OnFormDefField(IntPtr Instance, string name, int x, int y, int width, int height, out int fieldId)
        {
            // The returned index is the id the worker passes back to the field callbacks below.
            fieldId = this.Fields.ReadFromXml(this.worker, name, x, y, width, height);
        }

        private void OnFormDefFieldConstruction(IntPtr Instance, int fieldId, string type, string content)
        {
            // fieldId indexes Fields directly, which holds because Read cleared Fields before
            // parsing.
            this.Fields[fieldId].Construction.ReadFromXml(type, content, this.fileVersion);
        }

        private void OnFormDefFieldOperation(IntPtr Instance, int fieldId, string type, string content)
        {
            this.Fields[fieldId].Operations.ReadFromXml(type, content, this.fileVersion);
        }

        private void OnFormDefFieldOtherDataItem(IntPtr Instance, int fieldId, string type, string content)
        {
            this.Fields[fieldId].OtherDataItems.ReadFromXml(type, content, this.fileVersion);
        }

        private void OnFormDefTemplateImage(IntPtr Instance, String type, byte[] compressedImage, int length, int imgWidth, int imgHeight, float resX, float resY)
        {
            this.TemplateImages.ReadFromXml(worker, type, compressedImage, length, imgWidth, imgHeight, resX, resY);
        }

        private void OnFormDefOperation(IntPtr Instance, string type, string content)
        {
            this.Operations.ReadFromXml(type, content, this.fileVersion);
        }

        private void OnFormDefOtherDataItem(IntPtr Instance, string type, string content)
        {
            this.OtherDataItems.ReadFromXml(type, content, this.fileVersion);
        }

        #endregion Goofy Pass by ref trick - Part 2 of 2
    }//end class FormDefinitionFile
}

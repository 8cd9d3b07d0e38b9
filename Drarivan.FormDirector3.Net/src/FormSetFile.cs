using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Globalization;

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// Provides access to FormDefinition objects contained in an external file.
	/// </summary>
	public class FormSetFile : FormSet
	{
		private WorkerHandle worker;
		/// <summary>
		/// Passed as the extra argument to every callback registration; it is zero and is never
		/// reassigned.
		/// </summary>
		private nint USELESS_PARAM = IntPtr.Zero;
		private string filename = "";
		private string newFormFilenamePrefix = "form";
		private string newFormFilenameSuffix = ".frd";
		/// <summary>
		/// A null value means unlocked. IsLocked, Filename, Lock, Write and Read all depend on it.
		/// </summary>
		private SafeFileHandle fileHandle = null;
		/// <summary>
		/// Stays 0 until a parse reports a version.
		/// </summary>
		private double fileVersion;

		/// <summary>
		/// The delegates are kept in fields so they stay reachable as long as this object does. The
		/// worker holds only function pointers, and a collected delegate would leave it calling
		/// into freed code during a parse.
		/// </summary>
		internal WorkerImports.FormSetEvent ptrFormSetEvent;
		internal WorkerImports.FormSetFormDefinitionEvent ptrFormSetFormDefinitionEvent;
		internal WorkerImports.FormSetOperationEvent ptrFormSetOperationEvent;
		internal WorkerImports.FormSetIdentificationEvent ptrFormSetIdentificationEvent;
		internal WorkerImports.FormSetOtherDataItemEvent ptrFormSetOtherDataItemEvent;


		/// <summary>
		/// FormSetFile constructor.
		/// </summary>
		/// <param name="workspace">An instance of the FormDirector class.</param>
		public FormSetFile(FormDirector workspace)
		{
			// The worker reference taken here is released by DisposeUnmanagedContent in Dispose.
			worker = workspace.Worker;
			if (worker != null)
			{
				WorkerImports.WorkerAddReference(worker);
			}
			else
			{
				throw new FormDirectorException("A new instance of the FormDirector object has not been created.");
			}

			ptrFormSetEvent = new WorkerImports.FormSetEvent(this.OnFormSet);
			ptrFormSetFormDefinitionEvent = new WorkerImports.FormSetFormDefinitionEvent(this.OnFormSetFormDefinition);
			ptrFormSetOperationEvent = new WorkerImports.FormSetOperationEvent(this.OnFormSetOperation);
			ptrFormSetIdentificationEvent = new WorkerImports.FormSetIdentificationEvent(this.OnFormSetIdentification);
			ptrFormSetOtherDataItemEvent = new WorkerImports.FormSetOtherDataItemEvent(this.OnFormSetOtherDataItem);
		}

		/// <summary>
		/// Frees resources used by this FormSetFile and/or base classes.
		/// </summary>
		/// <param name="disposing">Indicates whether the dispose call is being made by the user (or programmer) or
		/// the GC. This differentiation is necessary because managed objects that are referenced in this
		/// object's dispose method should only be disposed WHEN disposing == true (user's call).
		/// But, unmanaged memory held by that managed object must be freed when this object is disposed
		/// in the GC based cleanup (disposing == false). This is because the managed object may be cleaned up
		/// by the GC itself (i.e. before this dispose call).</param>
		protected override void Dispose(bool disposing)
		{
			// The file is closed before the worker reference is released, because SafeFileHandle
			// closes the file through that worker.
			if (disposing && fileHandle != null)
			{
				// Release the managed handle object. This will trigger a close on the SDK
				// resource through the handle object's ReleaseHandle method (because this
				// FormSetFile object is disposing)
				fileHandle.Dispose();
				fileHandle = null;
			}

			// Force a flush and release of the file system resource
			Unlock();

			// Clean up native worker resources
			FormDirector.DisposeUnmanagedContent(ref worker);
		}

		internal WorkerHandle Worker
		{
			get
			{
				return worker;
			}
		}

		/// <summary>
		/// Locks the external form set file if it is not already locked.
		/// </summary>
		public override void Lock()
		{
			if (fileHandle == null)
			{
				nint fh;
				// The handle is wrapped only after the open call's result has gone through the
				// error handler.
				ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerOpenFileForReadWrite(worker, filename, out fh, 0, 0));
				fileHandle = new SafeFileHandle(worker, fh);
			}
		}

		/// <summary>
		/// Unlocks the external form set file.
		/// </summary>
		public override void Unlock()
		{
			if (fileHandle != null)
			{
				fileHandle.Close();
			}
			// Cleared even when there was no handle, so a second Unlock does nothing and IsLocked
			// returns false.
			fileHandle = null;
		}

		/// <summary>
		/// Indicates whether the external form set file has been locked. After a form set file is locked,
		/// the filename CANNOT be changed.
		/// </summary>
		public override bool IsLocked
		{
			get
			{
				return (fileHandle == null ? false : true);
			}
		}

		/// <summary>
		/// The external file containing the FormDefinition objects.
		/// </summary>
		public string Filename
		{
			get
			{
				return filename;
			}
			set
			{
				// The filename can change only while unlocked, because an open handle belongs to
				// the current file.
				if (fileHandle == null)
				{
					filename = value;
				}
				else
				{
					throw new FileAlreadyLockedException("The existng Form Set File is currently locked. Use the Unlock method to release this file before setting a new one");
				}
			}
		}

		/// <summary>
		/// File version of the parsed FormSet file.
		/// </summary>
		public double FileVersion
		{
			get
			{
				return fileVersion;
			}
		}

		/// <summary>
		/// Prefix to use when automatically generating new FormDefinition filenames.
		/// </summary>
		public string NewFormFilenamePrefix
		{
			get
			{
				return newFormFilenamePrefix;
			}
			set
			{
				newFormFilenamePrefix = value;
			}
		}

		/// <summary>
		/// Suffix to use when automatically generating new FormDefinition filenames.
		/// </summary>
		public string NewFormFilenameSuffix
		{
			get
			{
				return newFormFilenameSuffix;
			}
			set
			{
				newFormFilenameSuffix = value;
			}
		}
		/// <summary>
		/// Causes the FormSet file to be opened and read from the external file. This method
		/// opens the external file, releases all managed resources (including those used to
		/// store FormSet objects), executes the read, and then closes the external file.
		/// If the external file is already open, it will be left open.
		/// </summary>
		public override void Read()
		{
			// Release and clean up all previously allocated objects
			foreach (FormDefinition formDefinition in FormDefinitions)
			{
				// Definitions are disposed before the collection is cleared so their native
				// resources are released and not just dropped.
				formDefinition.Dispose();
			}
			FormDefinitions.Clear();
			// Identification is a read-only property, so it is reset field by field rather than
			// replaced.
			Identification.Type = "";
			Identification.Content = "";
			Operations.Clear();
			OtherDataItems.Clear();

			// Lock the instance while it opens and reads in the file
			lock (this)
			{
				// Check and open the file if necessary
				bool openedLocally = false;
				// openedLocally records whether this call opened the file, so the finally block
				// closes only a handle it opened. A file already locked through Lock stays open
				// after Read.
				try
				{
					nint fh;
					if (fileHandle == null)
					{
						openedLocally = true;
						ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerOpenFileForRead(worker, filename, out fh, 0, 0));
						fileHandle = new SafeFileHandle(worker, fh);
					}

					// Hook up the callbacks again. Unfortunately, the
					// worker's callbacks will be lost across read methods.
					// This needs to be maintained.
					InitializeEventCallbacks();

					// Read the FormSetFile
					ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerParseFormSetFile(worker, fileHandle.Handle));

					// Because the read operation replays the contained datamembers through their
					// SetAttribute methods, the attribute setting code will incorrectly set the
					// changed flag. We reset it here.
					HasChanged = false;
				}
				finally
				{
					// If this reader opened the file, close it.
					if (openedLocally == true && fileHandle != null)
					{
						fileHandle.Close();
						fileHandle = null;
					}
				}
			}
		}

		/// <summary>
		/// Causes the FormSetFile to be written to the external file. The external file
		/// must already be locked.
		/// </summary>
		public override void Write()
		{
			lock (this)
			{
				if (fileHandle == null)
				{
					throw new FileNotLockedException("The FormSet is not locked. FormSet objects must be locked before they can be written to.");
				}

				// Set the writer's handle and begin writing...
				ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerSetWriterFileHandle(worker, fileHandle.Handle));
				// The Begin/End calls below must stay balanced and in this order: form
				// definitions, operations, identification, then other data items.
				ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerBeginFormSetFile(worker, this.Name));
				{
					ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerBeginFormSetFormDefinitionCollection(worker));
					// Each entry is cast to FormDefinitionFile, so a FormDefinition of any other
					// type throws InvalidCastException here. Only each definition's filename is
					// written into the set file, not its contents.
					foreach (FormDefinitionFile formDefinition in FormDefinitions)
					{
						ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerWriteFormSetFormDefinition(worker, formDefinition.Filename));
					}
					ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerEndFormSetFormDefinitionCollection(worker));
				}
				{
					ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerBeginFormSetOperationCollection(worker));
					foreach (DataItem operation in Operations)
					{
						ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerWriteFormSetOperation(worker, operation.Type, operation.RawContent));
					}
					ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerEndFormSetOperationCollection(worker));
				}
				ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerWriteFormSetIdentification(worker, this.Identification.Type, this.Identification.RawContent));
				{
					ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerBeginFormSetOtherDataItemCollection(worker));
					foreach (DataItem otherDataItem in OtherDataItems)
					{
						ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerWriteFormSetOtherDataItem(worker, otherDataItem.Type, otherDataItem.RawContent));
					}
					ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerEndFormSetOtherDataItemCollection(worker));
				}
				ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerEndFormSetFile(worker));
			}

			// Reset the FormSet's changed flag
			HasChanged = false;
		}

		/// <summary>
		/// Creates a new FormDefinition object and allocates a new external form file. If no
		/// external file is configured for this FormSetFile, this function will return a null
		/// reference.
		/// </summary>
		/// <returns>Instance of a FormDefinition object representing the newly created form file.</returns>
		public override FormDefinition CreateNewForm()
		{
			string newFilename = "";
			IntPtr tempString = IntPtr.Zero;

			ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerCreateNewFormDefinitionFile(worker, Filename, NewFormFilenamePrefix, NewFormFilenameSuffix, out tempString));

			// Handle worker requested managed string. Ownership of the memory will be transfered to the
			// managed environment.
			if (tempString != IntPtr.Zero)
			{
				newFilename = Marshal.PtrToStringUni(tempString);
			}

			// An empty name from the worker yields null, and nothing is added to FormDefinitions.
			if (newFilename.Length > 0)
			{
				FormDefinitionFile newForm = new FormDefinitionFile(this);
				FormDefinitions.Add(newForm);
				newForm.Filename = newFilename;
				return newForm;
			}

			return null;
		}

		private void InitializeEventCallbacks()
		{
			WorkerImports.WorkerSetFormSetEvent(worker, ptrFormSetEvent, USELESS_PARAM);
			WorkerImports.WorkerSetFormSetFormDefinitionEvent(worker, ptrFormSetFormDefinitionEvent, USELESS_PARAM);
			WorkerImports.WorkerSetFormSetOperationEvent(worker, ptrFormSetOperationEvent, USELESS_PARAM);
			WorkerImports.WorkerSetFormSetIdentificationEvent(worker, ptrFormSetIdentificationEvent, USELESS_PARAM);
			WorkerImports.WorkerSetFormSetOtherDataItemEvent(worker, ptrFormSetOtherDataItemEvent, USELESS_PARAM);
		}


		private void OnFormSet(nint Instance, string version, string name, string xmlns)
		{
			// CultureInfo("") is the invariant culture, so a version such as "1.5" parses with '.'
			// as the decimal separator whatever the thread culture is.
			CultureInfo invC = new CultureInfo("");
			// fileVersion is set here and passed to the data-item handlers below, so they see the
			// current version only when this event arrives before them.
			fileVersion = Convert.ToDouble(version, invC);
			this.Name = name;
		}

		private void OnFormSetFormDefinition(nint Instance, string FileName)
		{
			// Only the filename is recorded; the definition's own content is not read here.
			FormDefinitionFile def = new FormDefinitionFile(this);
			def.Filename = FileName;
			FormDefinitions.Add(def);
		}

		private void OnFormSetOperation(nint Instance, string type, string content)
		{
			Operations.ReadFromXml(type, content, fileVersion);
		}

		private void OnFormSetIdentification(nint Instance, string type, string content)
		{
			this.Identification.ReadFromXml(type, content, fileVersion);
		}

		private void OnFormSetOtherDataItem(nint Instance, string type, string content)
		{
			OtherDataItems.ReadFromXml(type, content, fileVersion);
		}
	}
}

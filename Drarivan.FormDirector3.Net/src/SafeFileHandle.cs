using System;
using System.Runtime.InteropServices;

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// A file handle for standard windows files. This file handle provides a cleanup method so
	/// that unmanaged memory and handles won't leak during a FormDirector managed dispose.
	/// </summary>
	class SafeFileHandle : System.Runtime.InteropServices.SafeHandle
	{
		private WorkerHandle worker;

		public SafeFileHandle(WorkerHandle worker, nint nativeHandle)
			: base(nativeHandle, true)
		{
			this.worker = worker;
		}

		/// <summary>
		/// Needed so the interop marshaller can create an instance; the worker stays null then.
		/// </summary>
		private SafeFileHandle()
			: base(IntPtr.Zero, true)
		{
		}

		protected override bool ReleaseHandle()
		{
			if (IsInvalid)
			{
				return true;
			}

			try
			{
				// The close goes through the worker, so the worker must still be alive when the
				// handle is released.
				ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerCloseFile(worker, this.handle));
			}
			finally
			{
				// Whether the close succeeds, or not...the handle will be marked as closed
				// because this system handle is not guaranteed to work should the close
				// not work.
				handle = IntPtr.Zero;
			}
			return true;
		}

		/// <summary>
		/// Returns the value of this system resource handle owned by this managed code.
		/// </summary>
		public nint Handle
		{
			get
			{
				return handle;
			}
		}

		public override bool IsInvalid
		{
			get
			{
				return (handle == IntPtr.Zero) ? true : false;
			}
		}
	}
}

using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// Worker handle for FormDirector worker object. This handle provides
	/// a cleanup method so that unmanaged memory and handles won't leak during
	/// and within a FormDirector disposal routine.
	/// </summary>
	class WorkerHandle : SafeHandle
	{
		/// <summary>
		/// Needed so the interop marshaller can create instances.
		/// </summary>
		private WorkerHandle()
			: base(IntPtr.Zero, true)
		{
		}

		/// <summary>
		/// The method must not throw; a failed release is reported by returning false.
		/// </summary>
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
		protected override bool ReleaseHandle()
		{
			int retVal = 0;

			// On failure the method returns before the unload check, so the library stays loaded.
			retVal = WorkerImports.WorkerDestroy(handle);
			if (retVal != 0)
			{
				// Does not throw...this method runs in what is known as a critical block...System won't obtain resources
				// for dealing with this and the environment may be in a state where the system handle cannot be
				// released due to prior failures.
				return false;
			}

			// The library is unloaded only after this worker's destroy has succeeded and the
			// worker reports that none are left.
			if (WorkerImports.WorkerCanDestroy())
			{
				// Unload the library once all instances of the FormSdk3 library are gone. Keep it loaded until
				// then because workers are actually global to the .Net environment.
				WorkerImports.UnloadWorkerDll();
			}

			return true;
		}

		/// <summary>
		/// Pointer to a worker object.
		/// </summary>
		public nint Handle
		{
			get
			{
				return this.handle;
			}
		}

		/// <summary>
		/// Flags whether this handle actually represents a valid worker.
		/// </summary>
		public override bool IsInvalid
		{
			get
			{
				return this.handle == System.IntPtr.Zero;
			}
		}
	}
}

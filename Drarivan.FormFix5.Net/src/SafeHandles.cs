using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;

namespace Drarivan.FormFixSdk
{
    internal class SatelliteHandle : System.Runtime.InteropServices.SafeHandle
    {
        /// <summary>
        /// The private parameterless constructor lets interop create the handle for out parameters.
        /// Passing true for ownsHandle makes ReleaseHandle run.
        /// </summary>
        private SatelliteHandle() : base(IntPtr.Zero, true) { }

        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        protected override bool ReleaseHandle()
        {
            int retCode = WorkerImports.WorkerDestructor(handle, new ErrorInfo());
            if (retCode != 0)
            {
                // A failed destructor reports failure to the runtime and skips the unload check,
                // so the DLL stays loaded.
                return false;
            }

            // Check to see if all objects (processing results) are destroyed, in order to free the unmanaged Worker DLL
            if (WorkerImports.WorkerCanDestroy() == 0)
            {
                // Free the unmanaged Worker DLL
                WorkerImports.UnloadWorkerDll();
            }

            return true;
        }

        public override bool IsInvalid
        {
            get { return IntPtr.Zero == this.handle; }
        }
    }
    
    internal class WorkerHandle : System.Runtime.InteropServices.SafeHandle
    {
        private WorkerHandle() : base(IntPtr.Zero, true) { }

        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        protected override bool ReleaseHandle()
        {
            // The destroy return code is ignored, and the release always reports success.
            WorkerImports.WorkerDestroy(handle, new ErrorInfo());

            // Check to see if all objects (processing results) are destroyed, in order to free the unmanaged Worker DLL
            if (WorkerImports.WorkerCanDestroy() == 0)
            {
                // Free the unmanaged Worker DLL
                WorkerImports.UnloadWorkerDll();
            }

            return true;
        }

        public override bool IsInvalid
        {
            get { return IntPtr.Zero == this.handle; }
        }
    }
}

/*
 * Declares the managed signatures for the native worker library's exported functions, and loads
 * that library from an embedded resource so those signatures can resolve. Every import names the
 * same library file, and most share one shape: a worker handle or a SatelliteHandle for an object
 * made from it, the values going in or out, and an ErrorInfo passed [In, Out] so the native side
 * can write into it. The Int32 each import returns reaches the caller unchanged. A WorkerHandle
 * comes from WorkerInitialize, and each *_Constructor import turns it into a SatelliteHandle whose
 * setters, getters and actions follow. LoadWorkerDllFromResource and UnloadWorkerDll share a lock,
 * a loaded flag and a loader instance, so a successful load is not repeated until an unload clears
 * the flag.
 */
using System;
using System.Runtime.InteropServices;
using Drarivan.Loader.Net;
using System.IO;
using System.Drawing;
using System.Text;



namespace Drarivan.FormFixSdk
{
    /// <summary>
    /// PInvoke calls into FormFix dll
    /// </summary>
    internal class WorkerImports
    {
        /// <summary>
        /// Handed to WorkerInitialize as pfnDR, where the marshaller turns it into a native
        /// function pointer. The delegate instance must stay referenced from managed code for as
        /// long as the native side may call it, or the garbage collector can reclaim it. Its bool
        /// return uses the default four-byte Win32 BOOL layout.
        /// </summary>
        internal delegate bool DesignRunProc(IntPtr worker);
        /// <summary>
        /// Callback shape shared by the form-model and identification-processor
        /// SetReadChecksumCallback imports. The callback writes the checksum through its out
        /// parameter and can report problems through errorInfo. Once registered, it is under the
        /// same reachability rule as DesignRunProc.
        /// </summary>
        internal delegate Int32 ReadChecksumCallback(out Int32 Checksum,
                    [In, Out] ErrorInfo errorInfo, Int32 dwUser);
        /// <summary>
        /// The item type arrives as a UTF-16 string, but the content goes back as a raw IntPtr. The
        /// callback must therefore supply memory that native code can read itself, because the
        /// marshaller neither converts nor copies that pointer.
        /// </summary>
        internal delegate Int32 ReadDataItemCallback([In, MarshalAs(UnmanagedType.LPWStr)]string Type, out IntPtr Content,
                    [In, Out] ErrorInfo errorInfo, Int32 dwUser);
        /// <summary>
        /// Same shape as ReadDataItemCallback, but registered through SetReadFormImageCallback. The
        /// content pointer is handed back unconverted in the same way.
        /// </summary>
        internal delegate Int32 ReadFormImageCallback([In, MarshalAs(UnmanagedType.LPWStr)]string Type, out IntPtr Content,
                    [In, Out] ErrorInfo errorInfo, Int32 dwUser);
        /// <summary>
        /// Data flows the other way here: the type and the content both arrive as UTF-16 strings.
        /// The marshaller converts them to managed strings before the callback body runs, so the
        /// callback only has to store them.
        /// </summary>
        internal delegate Int32 WriteDataItemCallback([In, MarshalAs(UnmanagedType.LPWStr)]string Type, [In, MarshalAs(UnmanagedType.LPWStr)]string Content,
                    [In, Out] ErrorInfo errorInfo, Int32 dwUser);
        /// <summary>
        /// Creates the worker and writes its handle out; in this class it is the only source of the
        /// WorkerHandle that every *_Constructor import and worker-level setter needs.
        /// CharSet.Unicode sends the two strings as UTF-16. pUser passes through as a raw pointer,
        /// while pfnDR becomes a function pointer.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerInitialize", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerInitialize(out WorkerHandle worker, string additionalDebugLogLines,
                    string componentDll, [In, Out] ErrorInfo errorInfo, DesignRunProc pfnDR, IntPtr pUser);
        /// <summary>
        /// Takes the handle that WorkerInitialize writes out, so it can only follow a successful
        /// WorkerInitialize. dwPegID comes back as a raw IntPtr and is not converted.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerInitialize2")]
        internal static extern Int32 WorkerInitialize2(WorkerHandle worker, out IntPtr dwPegID,
                    [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Takes a raw IntPtr rather than a WorkerHandle, so the caller supplies the pointer value
        /// itself.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerDestroy")]
        internal static extern Int32 WorkerDestroy(IntPtr worker,
                    [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Has neither a handle nor an ErrorInfo, so its Int32 result is the only thing it reports.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerCanDestroy")]
        internal static extern Int32 WorkerCanDestroy();
        /// <summary>
        /// dwMode is a bare Int32; no enum limits the values the managed side can send.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerSetRunTime")]
        internal static extern Int32 WorkerSetRunTime(WorkerHandle worker, Int32 dwMode,
                    [In, Out] ErrorInfo errorInfo);

        /// <summary>
        /// Character count named for OMR segment results. The StringBuilder getters below take a
        /// buffer and its size separately, and the two must agree, e.g. a StringBuilder with
        /// capacity 512 passed with 512 as the size.
        /// </summary>
        public const int OMR_MAX_SEGMENT_RESULT_LENGTH = 512;
        /// <summary>
        /// Gives the name OMR_NO_SEGMENT_ERROR to zero, the value the Int32 segmentError outputs of
        /// the OMR result getters are compared with by that name.
        /// </summary>
        public const int OMR_NO_SEGMENT_ERROR = 0;
        /// <summary>
        /// Named status values 0 and 1. Nothing in this class compares the imports' Int32 results
        /// against them itself.
        /// </summary>
        public const int WORKER_SUCCESSFUL = 0;
        public const int WORKER_NOT_SUCCESSFUL = 1;
        /// <summary>
        /// Reads the mode as a raw Int32, while WorkerSetEvalMode takes an EvaluationMode. A caller
        /// therefore casts the value it reads back to that enum.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerGetEvalMode")]
        internal static extern Int32 WorkerGetEvalMode(WorkerHandle worker, out Int32 pVal,
                    [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The EvaluationMode enum is marshalled as its underlying integer value.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerSetEvalMode")]
        internal static extern Int32 WorkerSetEvalMode(WorkerHandle worker, EvaluationMode mode,
                    [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// CharSet.Unicode sends the unlock string as a null-terminated UTF-16 string.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerSetOEMLicenseKey", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerSetOEMLicenseKey(WorkerHandle worker, string unlockString,
                    [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Uses the same UTF-16 string marshalling as the license key setter.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerSetSolutionName", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerSetSolutionName(WorkerHandle worker, string solutionName,
                    [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The key is passed as four UInt32 values by value, in the order dw1 to dw4. The managed
        /// side does no checking of them.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerSetSolutionKey")]
        internal static extern Int32 WorkerSetSolutionKey(WorkerHandle worker, UInt32 dw1, UInt32 dw2, UInt32 dw3, UInt32 dw4,
                    [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Getter and setter pair for the debug setting, both carried as a plain Int32.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerGetDebug")]
        internal static extern Int32 WorkerGetDebug(WorkerHandle worker, out Int32 pVal,
                    [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerSetDebug")]
        internal static extern Int32 WorkerSetDebug(WorkerHandle worker, Int32 newVal,
                    [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Returns the log path as a raw IntPtr, on which CharSet.Unicode has no effect. The caller
        /// has to read the text itself, for example with Marshal.PtrToStringUni if the text is
        /// UTF-16.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerGetDebugLogFile", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerGetDebugLogFile(WorkerHandle worker, out IntPtr pVal,
                    [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The explicit LPWStr attribute makes the path a null-terminated UTF-16 string, whatever
        /// the CharSet setting.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerSetDebugLogFile", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerSetDebugLogFile(WorkerHandle worker, [MarshalAs(UnmanagedType.LPWStr)] string newVal,
                    [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Unlike the eval-mode pair, both directions use the ErrorLevel enum, so no cast is needed
        /// between the getter and the setter.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerGetErrorLevel")]
        internal static extern Int32 WorkerGetErrorLevel(WorkerHandle worker, out ErrorLevel pVal,
                    [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerSetErrorLevel")]
        internal static extern Int32 WorkerSetErrorLevel(WorkerHandle worker, ErrorLevel newVal,
                    [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// msg travels as UTF-16, and the separate Int32 val is passed by value next to it.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerLogMessage", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerLogMessage(WorkerHandle worker, string msg, Int32 val,
                    [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Takes the object as a raw IntPtr rather than a handle object, so the caller passes the
        /// pointer value directly.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerDestructor")]
        internal static extern Int32 WorkerDestructor(IntPtr pObject,
                    [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Same message-plus-value shape as WorkerLogMessage, but addressed to a SatelliteHandle
        /// instead of the worker.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerWriteSatelliteLog", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerWriteSatelliteLog(SatelliteHandle pObject, string msg, Int32 val,
                    [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Needs no worker handle and no ErrorInfo. The build type comes back as a bare Int32, and
        /// the CharSet setting has no string here to act on.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerGetBuildType", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerGetBuildType(out Int32 type);
        /// <summary>
        /// The version comes back as a raw pointer, like the debug log file getter, so the caller
        /// reads it from native memory.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerGetVersion", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerGetVersion(WorkerHandle worker, out IntPtr pVal,
                    [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Worker-wide default resolutions travel as single-precision floats, both into the setters
        /// and out of the getters.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerSetDefaultHorizontalResolution")]
        internal static extern Int32 WorkerSetDefaultHorizontalResolution(WorkerHandle worker, float HorizontalResolution,
                   [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerGetDefaultHorizontalResolution")]
        internal static extern Int32 WorkerGetDefaultHorizontalResolution(WorkerHandle worker, out float HorizontalResolution,
                   [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerSetDefaultVerticalResolution")]
        internal static extern Int32 WorkerSetDefaultVerticalResolution(WorkerHandle worker, float VerticalResolution,
                   [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerGetDefaultVerticalResolution")]
        internal static extern Int32 WorkerGetDefaultVerticalResolution(WorkerHandle worker, out float VerticalResolution,
                   [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// GraphicsUnit from System.Drawing is an enum, so it is marshalled as its integer value.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerSetDefaultResolutionUnit")]
        internal static extern Int32 WorkerSetDefaultResolutionUnit(WorkerHandle worker, GraphicsUnit ResolutionUnit,
                   [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// This getter returns an Int32, not GraphicsUnit. A caller casts it, e.g.
        /// (GraphicsUnit)value, to compare it with what the setter accepted.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerGetDefaultResolutionUnit")]
        internal static extern Int32 WorkerGetDefaultResolutionUnit(WorkerHandle worker, out Int32 ResolutionUnit,
                   [In, Out] ErrorInfo errorInfo);

        /// <summary>
        /// Shape shared by every *_Constructor import below: the worker handle goes in, and a
        /// SatelliteHandle for the new object comes out. That handle then addresses all of the
        /// object's own imports.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerDropOutProcessor_Constructor")]
        internal static extern Int32 WorkerDropOutProcessor_Constructor(WorkerHandle worker, out SatelliteHandle pObject,
                   [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Every handle argument is passed by value, so the call works only on objects that already
        /// exist and cannot hand back new ones. Confidence is the single value it writes back
        /// directly.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerDropOutProcessor_CreateImageOfField")]
        internal static extern Int32 WorkerDropOutProcessor_CreateImageOfField(SatelliteHandle pObject, SatelliteHandle fieldImage, out Int32 Confidence, SatelliteHandle filledImage, SatelliteHandle registrationInformation, SatelliteHandle formModel,
                   [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The area is four separate Int32 values in the order X, Y, Width, Height, not a
        /// Rectangle. GetArea returns them in the same order through out parameters.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerDropOutProcessor_SetArea")]
        internal static extern Int32 WorkerDropOutProcessor_SetArea(SatelliteHandle pObject, Int32 X, Int32 Y, Int32 Width, Int32 Height,
                   [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerDropOutProcessor_GetArea")]
        internal static extern Int32 WorkerDropOutProcessor_GetArea(SatelliteHandle pObject, out Int32 X, out Int32 Y, out Int32 Width, out Int32 Height,
                  [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The DropOutMethod enum is used in both directions and marshalled as its integer value.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerDropOutProcessor_SetDropOutMethod")]
        internal static extern Int32 WorkerDropOutProcessor_SetDropOutMethod(SatelliteHandle pObject, DropOutMethod DropOutMethod,
                   [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerDropOutProcessor_GetDropOutMethod")]
        internal static extern Int32 WorkerDropOutProcessor_GetDropOutMethod(SatelliteHandle pObject, out DropOutMethod DropOutMethod,
                   [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// AllowableMisRegistration is a plain Int32, and the managed side applies no range check.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerDropOutProcessor_SetAllowableMisRegistration")]
        internal static extern Int32 WorkerDropOutProcessor_SetAllowableMisRegistration(SatelliteHandle pObject, Int32 AllowableMisRegistration,
                   [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerDropOutProcessor_GetAllowableMisRegistration")]
        internal static extern Int32 WorkerDropOutProcessor_GetAllowableMisRegistration(SatelliteHandle pObject, out Int32 AllowableMisRegistration,
                   [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The flag is an Int32 rather than a bool, so the managed side sends whatever integer it
        /// is given. The same holds for every Int32 flag setter in this class.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerDropOutProcessor_SetPerformReconstruction")]
        internal static extern Int32 WorkerDropOutProcessor_SetPerformReconstruction(SatelliteHandle pObject, Int32 PerformReconstruction,
                  [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerDropOutProcessor_GetPerformReconstruction")]
        internal static extern Int32 WorkerDropOutProcessor_GetPerformReconstruction(SatelliteHandle pObject, out Int32 PerformReconstruction,
                  [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The serialized settings go in as a UTF-16 string. The matching WriteToStream hands its
        /// result back as a raw IntPtr, which the caller must read itself.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerDropOutProcessor_ReadFromStream", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerDropOutProcessor_ReadFromStream(SatelliteHandle pObject, string stream,
                  [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// out IntPtr means the marshaller does no string conversion and no release of the returned
        /// memory.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerDropOutProcessor_WriteToStream", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerDropOutProcessor_WriteToStream(SatelliteHandle pObject, out IntPtr stream,
                  [In, Out] ErrorInfo errorInfo);

        /// <summary>
        /// Creates an image object from the worker; the image imports that follow all take the
        /// SatelliteHandle it writes out.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormImage_Constructor")]
        internal static extern Int32 WorkerFormImage_Constructor(WorkerHandle worker, out SatelliteHandle pObject,
                  [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Builds the image from raw pixel memory: scan0 points at the first row and stride is the
        /// byte distance between rows. For example, a 100-pixel-wide 1-bit row needs 13 bytes, and
        /// GDI+ pads it to a stride of 16. The memory must stay valid for the whole call, e.g. a
        /// bitmap kept locked with LockBits. zeroIsBlack is an Int32 flag.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormImage_FromBitmap")]
        internal static extern Int32 WorkerFormImage_FromBitmap(SatelliteHandle pObject, Int32 width, Int32 height, float horizontalResolution,
        float verticalResolution, Int32 stride, IntPtr scan0, Int32 zeroIsBlack,
        [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Takes a GDI bitmap handle as an IntPtr. FromHbitmapWithResolution further down takes the
        /// same handle plus explicit resolutions and a unit.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormImage_FromHbitmap")]
        internal static extern Int32 WorkerFormImage_FromHbitmap(SatelliteHandle pObject, IntPtr hbitmap,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// One of two DIB entry points: FromHdibCopy takes only the handle, while FromHdib also
        /// takes an ownDib Int32. The handle is a raw IntPtr, so the marshaller tracks no lifetime
        /// for it.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormImage_FromHdibCopy")]
        internal static extern Int32 WorkerFormImage_FromHdibCopy(SatelliteHandle pObject, IntPtr hdib,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormImage_FromHdib")]
        internal static extern Int32 WorkerFormImage_FromHdib(SatelliteHandle pObject, IntPtr hdib, Int32 ownDib,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// hbitmap comes back as a raw IntPtr, and release is an Int32 flag. A GDI handle obtained
        /// here is not closed by the marshaller.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormImage_ToHbitmap")]
        internal static extern Int32 WorkerFormImage_ToHbitmap(SatelliteHandle pObject, out IntPtr hbitmap, Int32 release,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Same shape as ToHbitmap, but the handle written out is a DIB handle.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormImage_ToHdib")]
        internal static extern Int32 WorkerFormImage_ToHdib(SatelliteHandle pObject, out IntPtr hdib,  Int32 release,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Per-image resolutions are floats, set and read independently of the worker-wide defaults
        /// declared earlier.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormImage_SetHorizontalResolution")]
        internal static extern Int32 WorkerFormImage_SetHorizontalResolution(SatelliteHandle pObject, float HorizontalResolution,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormImage_GetHorizontalResolution")]
        internal static extern Int32 WorkerFormImage_GetHorizontalResolution(SatelliteHandle pObject, out float HorizontalResolution,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormImage_SetVerticalResolution")]
        internal static extern Int32 WorkerFormImage_SetVerticalResolution(SatelliteHandle pObject, float VerticalResolution,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormImage_GetVerticalResolution")]
        internal static extern Int32 WorkerFormImage_GetVerticalResolution(SatelliteHandle pObject, out float VerticalResolution,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Unlike the worker default getter, both the image setter and the image getter use
        /// GraphicsUnit directly, so no cast is needed.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormImage_SetResolutionUnit")]
        internal static extern Int32 WorkerFormImage_SetResolutionUnit(SatelliteHandle pObject, GraphicsUnit ResolutionUnit,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormImage_GetResolutionUnit")]
        internal static extern Int32 WorkerFormImage_GetResolutionUnit(SatelliteHandle pObject, out GraphicsUnit ResolutionUnit,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Width and height are read-only Int32 values here; the image offers no setter for them.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormImage_GetWidth")]
        internal static extern Int32 WorkerFormImage_GetWidth(SatelliteHandle pObject, out Int32 Width,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormImage_GetHeight")]
        internal static extern Int32 WorkerFormImage_GetHeight(SatelliteHandle pObject, out Int32 Height,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Combines a bitmap handle with both resolutions and the unit in a single call, instead of
        /// separate resolution setter calls.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormImage_FromHbitmapWithResolution")]
        internal static extern Int32 WorkerFormImage_FromHbitmapWithResolution(SatelliteHandle pObject, IntPtr hbitmap, float horizontalResolution,
        float verticalResolution, GraphicsUnit resolutionUnit,
        [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Presence is reported as an Int32 rather than a bool, so callers test it for zero.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormImage_GetIsImagePresent")]
        internal static extern Int32 WorkerFormImage_GetIsImagePresent(SatelliteHandle pObject, out Int32 value,
                [In, Out] ErrorInfo errorInfo);

        /// <summary>
        /// Creates a form model object from the worker; the model imports below take its
        /// SatelliteHandle.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormModel_Constructor")]
        internal static extern Int32 WorkerFormModel_Constructor(WorkerHandle worker, out SatelliteHandle pObject,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The delegate becomes a function pointer at the moment of the call, so the managed
        /// delegate must stay referenced while the model can still call it. Otherwise the garbage
        /// collector may collect it, and later native calls would reach code that no longer exists.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormModel_SetReadChecksumCallback")]
        internal static extern Int32 WorkerFormModel_SetReadChecksumCallback(SatelliteHandle pObject, ReadChecksumCallback callback, Int32 dwUser,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Same registration pattern as the checksum callback, for data item reads; the same
        /// reachability rule applies.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormModel_SetReadDataItemCallback")]
        internal static extern Int32 WorkerFormModel_SetReadDataItemCallback(SatelliteHandle pObject, ReadDataItemCallback callback, Int32 dwUser,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Registration for the write callback, whose strings arrive already converted to managed
        /// strings.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormModel_SetWriteDataItemCallback")]
        internal static extern Int32 WorkerFormModel_SetWriteDataItemCallback(SatelliteHandle pObject, WriteDataItemCallback callback, Int32 dwUser,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Registration for the form image read callback, which hands content back as a raw
        /// pointer.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormModel_SetReadFormImageCallback")]
        internal static extern Int32 WorkerFormModel_SetReadFormImageCallback(SatelliteHandle pObject, ReadFormImageCallback callback, Int32 dwUser,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// ConstructTestDataItems and VerifyTestDataItems take the same uniqueIdentifier parameter,
        /// so a value passed to one can be given to the other.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormModel_ConstructTestDataItems")]
        internal static extern Int32 WorkerFormModel_ConstructTestDataItems(SatelliteHandle pObject, Int32 uniqueIdentifier,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormModel_VerifyTestDataItems")]
        internal static extern Int32 WorkerFormModel_VerifyTestDataItems(SatelliteHandle pObject, Int32 uniqueIdentifier,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Takes nothing beyond the handle and ErrorInfo; any data it works from must already be
        /// held in the model object.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormModel_ConstructDataItems")]
        internal static extern Int32 WorkerFormModel_ConstructDataItems(SatelliteHandle pObject,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Takes only the model handle, so it acts on state already held in the model object.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormModel_ReleaseCachedData")]
        internal static extern Int32 WorkerFormModel_ReleaseCachedData(SatelliteHandle pObject,
               [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The model exposes width, height and resolutions only through getters, with a setter for
        /// the unit alone.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormModel_GetWidth")]
        internal static extern Int32 WorkerFormModel_GetWidth(SatelliteHandle pObject, out Int32 Width,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormModel_GetHeight")]
        internal static extern Int32 WorkerFormModel_GetHeight(SatelliteHandle pObject, out Int32 Height,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormModel_GetHorizontalResolution")]
        internal static extern Int32 WorkerFormModel_GetHorizontalResolution(SatelliteHandle pObject, out float HorizontalResolution,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormModel_GetVerticalResolution")]
        internal static extern Int32 WorkerFormModel_GetVerticalResolution(SatelliteHandle pObject, out float VerticalResolution,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// GraphicsUnit goes in and comes out as the enum on the model, matching the image imports.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormModel_SetResolutionUnit")]
        internal static extern Int32 WorkerFormModel_SetResolutionUnit(SatelliteHandle pObject, GraphicsUnit ResolutionUnit,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormModel_GetResolutionUnit")]
        internal static extern Int32 WorkerFormModel_GetResolutionUnit(SatelliteHandle pObject, out GraphicsUnit ResolutionUnit,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The source is another SatelliteHandle, a form image object created by
        /// WorkerFormImage_Constructor.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormModel_SetToCopyOfImage")]
        internal static extern Int32 WorkerFormModel_SetToCopyOfImage(SatelliteHandle pObject, SatelliteHandle formImage,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The name comes back as a raw pointer, while SetName below takes a UTF-16 string, so
        /// reading and writing the name use different marshalling.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormModel_GetName", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerFormModel_GetName(SatelliteHandle pObject, out IntPtr name,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFormModel_SetName", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerFormModel_SetName(SatelliteHandle pObject, string name,
                [In, Out] ErrorInfo errorInfo);

        /// <summary>
        /// Creates an identification processor; its callback setters mirror the form model's and
        /// take the same delegate types.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_Constructor")]
        internal static extern Int32 WorkerIdentificationProcessor_Constructor(WorkerHandle worker, out SatelliteHandle pObject,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Delegates registered on the processor must stay referenced just as on the form model.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_SetReadChecksumCallback")]
        internal static extern Int32 WorkerIdentificationProcessor_SetReadChecksumCallback(SatelliteHandle pObject, ReadChecksumCallback callback, Int32 dwUser,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_SetReadDataItemCallback")]
        internal static extern Int32 WorkerIdentificationProcessor_SetReadDataItemCallback(SatelliteHandle pObject, ReadDataItemCallback callback, Int32 dwUser,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_SetWriteDataItemCallback")]
        internal static extern Int32 WorkerIdentificationProcessor_SetWriteDataItemCallback(SatelliteHandle pObject, WriteDataItemCallback callback, Int32 dwUser,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The two result handles are passed by value, so this call cannot create them.
        /// WorkerIdentificationResult_Constructor and WorkerRegistrationResult_Constructor are the
        /// imports that make such objects.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_Identify")]
        internal static extern Int32 WorkerIdentificationProcessor_Identify(SatelliteHandle pObject, SatelliteHandle unknownImage, SatelliteHandle identificationResult, SatelliteHandle registrationResult,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Same construct and verify pair as on the form model, again sharing a uniqueIdentifier
        /// parameter.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_ConstructTestDataItems")]
        internal static extern Int32 WorkerIdentificationProcessor_ConstructTestDataItems(SatelliteHandle pObject, Int32 uniqueIdentifier,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_VerifyTestDataItems")]
        internal static extern Int32 WorkerIdentificationProcessor_VerifyTestDataItems(SatelliteHandle pObject, Int32 uniqueIdentifier,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_ConstructDataItems")]
        internal static extern Int32 WorkerIdentificationProcessor_ConstructDataItems(SatelliteHandle pObject,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Two-step query: _1 writes a count for the model at indexOfModel, and _2 fills an Int32
        /// array without receiving its length. The array given to _2 must therefore hold at least
        /// that count; a count of 3, for example, needs new int[3].
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_GetSimilarFormModels_1")]
        internal static extern Int32 WorkerIdentificationProcessor_GetSimilarFormModels_1(SatelliteHandle pObject, out Int32 ResultCount, Int32 indexOfModel,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Int32[] is blittable, so the marshaller pins it and the native writes land directly in
        /// the managed array.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_GetSimilarFormModels_2")]
        internal static extern Int32 WorkerIdentificationProcessor_GetSimilarFormModels_2(SatelliteHandle pObject, Int32[] ResultArray,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Only a pointer to the first element crosses over, so ModelCount must not exceed
        /// ModelArray.Length. The entries are raw IntPtr values, not handle objects.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_SetFormModels")]
        internal static extern Int32 WorkerIdentificationProcessor_SetFormModels(SatelliteHandle pObject, IntPtr[] ModelArray,Int32 ModelCount,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Takes only the processor handle and ErrorInfo.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_ClearFormModels")]
        internal static extern Int32 WorkerIdentificationProcessor_ClearFormModels(SatelliteHandle pObject,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The quality, certainty, confidence and best-match settings below are plain Int32 getter
        /// and setter pairs, and no range is enforced on the managed side.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_SetIdentificationQuality")]
        internal static extern Int32 WorkerIdentificationProcessor_SetIdentificationQuality(SatelliteHandle pObject, Int32 IdentificationQuality,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_GetIdentificationQuality")]
        internal static extern Int32 WorkerIdentificationProcessor_GetIdentificationQuality(SatelliteHandle pObject, out Int32 IdentificationQuality,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_SetIdentificationCertainty")]
        internal static extern Int32 WorkerIdentificationProcessor_SetIdentificationCertainty(SatelliteHandle pObject, Int32 IdentificationCertainty,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_GetIdentificationCertainty")]
        internal static extern Int32 WorkerIdentificationProcessor_GetIdentificationCertainty(SatelliteHandle pObject, out Int32 IdentificationCertainty,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_SetMinimumIdentificationConfidence")]
        internal static extern Int32 WorkerIdentificationProcessor_SetMinimumIdentificationConfidence(SatelliteHandle pObject, Int32 MinimumIdentificationConfidence,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_GetMinimumIdentificationConfidence")]
        internal static extern Int32 WorkerIdentificationProcessor_GetMinimumIdentificationConfidence(SatelliteHandle pObject, out Int32 MinimumIdentificationConfidence,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_SetMaximumIdentificationBestMatches")]
        internal static extern Int32 WorkerIdentificationProcessor_SetMaximumIdentificationBestMatches(SatelliteHandle pObject, Int32 MaximumIdentificationBestMatches,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_GetMaximumIdentificationBestMatches")]
        internal static extern Int32 WorkerIdentificationProcessor_GetMaximumIdentificationBestMatches(SatelliteHandle pObject, out Int32 MaximumIdentificationBestMatches,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Each rotation has its own Int32 flag and getter. The result object reports rotations
        /// separately through its GetComparedRotated imports.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_SetIdentifyRotated90")]
        internal static extern Int32 WorkerIdentificationProcessor_SetIdentifyRotated90(SatelliteHandle pObject, Int32 IdentifyRotated90,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_GetIdentifyRotated90")]
        internal static extern Int32 WorkerIdentificationProcessor_GetIdentifyRotated90(SatelliteHandle pObject, out Int32 IdentifyRotated90,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_SetIdentifyRotated180")]
        internal static extern Int32 WorkerIdentificationProcessor_SetIdentifyRotated180(SatelliteHandle pObject, Int32 IdentifyRotated180,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_GetIdentifyRotated180")]
        internal static extern Int32 WorkerIdentificationProcessor_GetIdentifyRotated180(SatelliteHandle pObject, out Int32 IdentifyRotated180,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_SetIdentifyRotated270")]
        internal static extern Int32 WorkerIdentificationProcessor_SetIdentifyRotated270(SatelliteHandle pObject, Int32 IdentifyRotated270,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_GetIdentifyRotated270")]
        internal static extern Int32 WorkerIdentificationProcessor_GetIdentifyRotated270(SatelliteHandle pObject, out Int32 IdentifyRotated270,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The adaptation, below-confidence, auto-align and subset flags all follow the same Int32
        /// getter and setter pattern.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_SetEnableIdentificationAdaptation")]
        internal static extern Int32 WorkerIdentificationProcessor_SetEnableIdentificationAdaptation(SatelliteHandle pObject, Int32 EnableIdentificationAdaptation,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_GetEnableIdentificationAdaptation")]
        internal static extern Int32 WorkerIdentificationProcessor_GetEnableIdentificationAdaptation(SatelliteHandle pObject, out Int32 EnableIdentificationAdaptation,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_SetIncludeBestMatchesBelowConfidence")]
        internal static extern Int32 WorkerIdentificationProcessor_SetIncludeBestMatchesBelowConfidence(SatelliteHandle pObject, Int32 IncludeBestMatchesBelowConfidence,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_GetIncludeBestMatchesBelowConfidence")]
        internal static extern Int32 WorkerIdentificationProcessor_GetIncludeBestMatchesBelowConfidence(SatelliteHandle pObject, out Int32 IncludeBestMatchesBelowConfidence,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_SetAutoAlign")]
        internal static extern Int32 WorkerIdentificationProcessor_SetAutoAlign(SatelliteHandle pObject, Int32 autoAlign,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_GetAutoAlign")]
        internal static extern Int32 WorkerIdentificationProcessor_GetAutoAlign(SatelliteHandle pObject, out Int32 autoAlign,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_SetLimitIdentificationToSubset")]
        internal static extern Int32 WorkerIdentificationProcessor_SetLimitIdentificationToSubset(SatelliteHandle pObject, Int32 LimitIdentificationToSubset,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_GetLimitIdentificationToSubset")]
        internal static extern Int32 WorkerIdentificationProcessor_GetLimitIdentificationToSubset(SatelliteHandle pObject, out Int32 LimitIdentificationToSubset,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Same array-plus-count shape as SetFormModels: IdentificationSubsetCount must not exceed
        /// the array length. For example, {0, 2} goes with a count of 2.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_SetIdentificationSubset")]
        internal static extern Int32 WorkerIdentificationProcessor_SetIdentificationSubset(SatelliteHandle pObject, Int32[] IdentificationSubsetArray,Int32 IdentificationSubsetCount,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Int32 flag pair; any integer passes through unchanged.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_SetAcceptMultipleMatches")]
        internal static extern Int32 WorkerIdentificationProcessor_SetAcceptMultipleMatches(SatelliteHandle pObject, Int32 AcceptMultipleMatches,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_GetAcceptMultipleMatches")]
        internal static extern Int32 WorkerIdentificationProcessor_GetAcceptMultipleMatches(SatelliteHandle pObject, out Int32 AcceptMultipleMatches,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Unlike the OMR processor's ReadFromStream, this one takes no length argument, only the
        /// UTF-16 string.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_ReadFromStream", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerIdentificationProcessor_ReadFromStream(SatelliteHandle pObject, string stream,
        [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The stream comes back as a raw IntPtr for the caller to read.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationProcessor_WriteToStream", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerIdentificationProcessor_WriteToStream(SatelliteHandle pObject, out IntPtr stream,
                [In, Out] ErrorInfo errorInfo);

        /// <summary>
        /// Creates an identification result object that can then be passed to
        /// WorkerIdentificationProcessor_Identify.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationResult_Constructor")]
        internal static extern Int32 WorkerIdentificationResult_Constructor(WorkerHandle worker, out SatelliteHandle pObject,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The IdentificationState enum comes back as its integer value cast by the marshaller.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationResult_GetState")]
        internal static extern Int32 WorkerIdentificationResult_GetState(SatelliteHandle pObject, out IdentificationState pVal,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The index is an Int32 written out.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationResult_GetFormModelIndex")]
        internal static extern Int32 WorkerIdentificationResult_GetFormModelIndex(SatelliteHandle pObject, out Int32 pVal,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Each of the three rotations is queried separately and reported as an Int32.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationResult_GetComparedRotated90")]
        internal static extern Int32 WorkerIdentificationResult_GetComparedRotated90(SatelliteHandle pObject, out Int32 pVal,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationResult_GetComparedRotated180")]
        internal static extern Int32 WorkerIdentificationResult_GetComparedRotated180(SatelliteHandle pObject, out Int32 pVal,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationResult_GetComparedRotated270")]
        internal static extern Int32 WorkerIdentificationResult_GetComparedRotated270(SatelliteHandle pObject, out Int32 pVal,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// bestMatchIndex in GetBestMatch selects an entry out of the count written here.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationResult_GetCountOfBestMatches")]
        internal static extern Int32 WorkerIdentificationResult_GetCountOfBestMatches(SatelliteHandle pObject, out Int32 pVal,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// GetBestMatch reports the orientation as an Int32, while GetConfidence expects
        /// IdentificationOrientation. A caller casts between them when passing one into the other.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationResult_GetBestMatch")]
        internal static extern Int32 WorkerIdentificationResult_GetBestMatch(SatelliteHandle pObject, Int32 bestMatchIndex, out Int32 formModelIndex, out Int32 orientation,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The out Result comes first and the inputs after it, the reverse of most getters in this
        /// class.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationResult_GetConfidence")]
        internal static extern Int32 WorkerIdentificationResult_GetConfidence(SatelliteHandle pObject, out Int32 Result,Int32 formModelIndex,IdentificationOrientation orientation,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Result is an existing registration result handle, and orientation is a plain Int32 here
        /// rather than the enum GetConfidence takes.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationResult_GetSecondaryRegistrationResult")]
        internal static extern Int32 WorkerIdentificationResult_GetSecondaryRegistrationResult(SatelliteHandle pObject, SatelliteHandle Result,Int32 formModelIndex,Int32 orientation,
                [In, Out] ErrorInfo errorInfo);

        /// <summary>
        /// Creates a registration processor whose two register calls follow.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerRegistrationProcessor_Constructor")]
        internal static extern Int32 WorkerRegistrationProcessor_Constructor(WorkerHandle worker, out SatelliteHandle pObject,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Result, the image and the model are all existing handles passed by value. The model
        /// argument is a form model handle.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerRegistrationProcessor_RegisterToModel")]
        internal static extern Int32 WorkerRegistrationProcessor_RegisterToModel(SatelliteHandle pObject, SatelliteHandle Result, SatelliteHandle imageToRegister, SatelliteHandle model,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Same argument order as RegisterToModel, but the last argument is an image handle instead
        /// of a model.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerRegistrationProcessor_RegisterToImage")]
        internal static extern Int32 WorkerRegistrationProcessor_RegisterToImage(SatelliteHandle pObject, SatelliteHandle Result, SatelliteHandle imageToRegister, SatelliteHandle modelImage,
                [In, Out] ErrorInfo errorInfo);

        /// <summary>
        /// Creates a registration result object to be filled by the registration or identification
        /// imports.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerRegistrationResult_Constructor")]
        internal static extern Int32 WorkerRegistrationResult_Constructor(WorkerHandle worker, out SatelliteHandle pObject,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Takes two image handles and the model's size as plain Int32 values, not a model handle.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerRegistrationResult_AlignImage")]
        internal static extern Int32 WorkerRegistrationResult_AlignImage(SatelliteHandle pObject, SatelliteHandle hAlignedImage, SatelliteHandle hUnalignedImage, Int32 modelWidth,Int32 modelHeight,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The RegistrationState enum comes back through an out parameter.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerRegistrationResult_GetState")]
        internal static extern Int32 WorkerRegistrationResult_GetState(SatelliteHandle pObject, out RegistrationState Value,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Six Double values are written out in one call, in the order value1 to value6.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerRegistrationResult_GetInverseTransform")]
        internal static extern Int32 WorkerRegistrationResult_GetInverseTransform(SatelliteHandle pObject,out Double value1,out Double value2,out Double value3
                ,out Double value4,out Double value5,out Double value6
                ,[In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Acts on an identification result handle and returns the IdentificationOrientation enum.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerIdentificationResult_GetDetectedOrientation")]
        internal static extern Int32 WorkerIdentificationResult_GetDetectedOrientation(SatelliteHandle pObject, out IdentificationOrientation Value,
                [In, Out] ErrorInfo errorInfo);

        /// <summary>
        /// Creates an OMR processor; the long run of imports that follows configures it, feeds it
        /// an image and reads its results.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_Constructor")]
        internal static extern Int32 WorkerOMRProcessor_Constructor(WorkerHandle worker, out SatelliteHandle pObject,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Area and ClipArea are separate rectangles, each given as X, Y, Width, Height.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_SetArea")]
        internal static extern Int32 WorkerOMRProcessor_SetArea(SatelliteHandle pObject, Int32 X, Int32 Y, Int32 Width, Int32 Height,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetArea")]
        internal static extern Int32 WorkerOMRProcessor_GetArea(SatelliteHandle pObject, out Int32 X, out Int32 Y, out Int32 Width, out Int32 Height,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_SetClipArea")]
        internal static extern Int32 WorkerOMRProcessor_SetClipArea(SatelliteHandle pObject, Int32 X, Int32 Y, Int32 Width, Int32 Height,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetClipArea")]
        internal static extern Int32 WorkerOMRProcessor_GetClipArea(SatelliteHandle pObject, out Int32 X, out Int32 Y, out Int32 Width, out Int32 Height,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Attaches a form model handle to the processor; the handle is passed by value.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_SetFormModel")]
        internal static extern Int32 WorkerOMRProcessor_SetFormModel(SatelliteHandle pObject, SatelliteHandle pFFFormModel,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Both counts are set together in one call, while they are read back through two separate
        /// getters.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_SetNumSegmentsAndNumSegmentBubblesCounts")]
        internal static extern Int32 WorkerOMRProcessor_SetNumSegmentsAndNumSegmentBubblesCounts(SatelliteHandle pObject, Int32 numSegments, Int32 numSegmentBubbles,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetNumSegments")]
        internal static extern Int32 WorkerOMRProcessor_GetNumSegments(SatelliteHandle pObject, out Int32 numSegments,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetNumSegmentBubbles")]
        internal static extern Int32 WorkerOMRProcessor_GetNumSegmentBubbles(SatelliteHandle pObject, out Int32 numSegmentBubbles,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// segmentIndex and bubbleIndex address one bubble, and its value goes in as a UTF-16
        /// string.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_SetSegmentBubbleValue", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerOMRProcessor_SetSegmentBubbleValue(SatelliteHandle pObject, Int32 segmentIndex, Int32 bubbleIndex, string bubbleValue,
        [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The marshaller passes a native buffer sized from the StringBuilder's capacity and copies
        /// the text back after the call. valueBufferSize must equal that capacity so the native
        /// side is not told the buffer is larger than it is, e.g. capacity 512 with size 512.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetSegmentBubbleValue", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerOMRProcessor_GetSegmentBubbleValue(SatelliteHandle pObject, Int32 segmentIndex, Int32 bubbleIndex,StringBuilder bubbleValue, Int32 valueBufferSize,
        [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The too-many-marks value is set as a UTF-16 string and read back through a StringBuilder
        /// buffer and its size.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_SetTooManyMarksSegmentResultValue", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerOMRProcessor_SetTooManyMarksSegmentResultValue(SatelliteHandle pObject,  string value,
        [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetTooManyMarksSegmentResultValue", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerOMRProcessor_GetTooManyMarksSegmentResultValue(SatelliteHandle pObject, StringBuilder value, Int32 valueBufferSize,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The unmarked value uses the same string setter and StringBuilder getter pattern.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_SetUnmarkedSegmentResultValue", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerOMRProcessor_SetUnmarkedSegmentResultValue(SatelliteHandle pObject, string value,
        [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetUnmarkedSegmentResultValue", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerOMRProcessor_GetUnmarkedSegmentResultValue(SatelliteHandle pObject, StringBuilder value, Int32 valueBufferSize,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The threshold settings are plain Int32 getter and setter pairs.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_SetUnmarkedBubbleThreshold")]
        internal static extern Int32 WorkerOMRProcessor_SetUnmarkedBubbleThreshold(SatelliteHandle pObject, Int32 UnmarkedBubbleThreshold,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetUnmarkedBubbleThreshold")]
        internal static extern Int32 WorkerOMRProcessor_GetUnmarkedBubbleThreshold(SatelliteHandle pObject, out Int32 UnmarkedBubbleThreshold,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_SetMarkedBubbleThreshold")]
        internal static extern Int32 WorkerOMRProcessor_SetMarkedBubbleThreshold(SatelliteHandle pObject, Int32 markedBubbleThreshold,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetMarkedBubbleThreshold")]
        internal static extern Int32 WorkerOMRProcessor_GetMarkedBubbleThreshold(SatelliteHandle pObject, out Int32 markedBubbleThreshold,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_SetThreshold")]
        internal static extern Int32 WorkerOMRProcessor_SetThreshold(SatelliteHandle pObject, Int32 BubbleThreshold,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetThreshold")]
        internal static extern Int32 WorkerOMRProcessor_GetThreshold(SatelliteHandle pObject, out Int32 BubbleThreshold,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The engine, mark scheme, read direction and comparison method are each set as a bare
        /// Int32, with no enum on the managed side.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_SetRecognitionEngine")]
        internal static extern Int32 WorkerOMRProcessor_SetRecognitionEngine(SatelliteHandle pObject, Int32 recognitionEngine,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetRecognitionEngine")]
        internal static extern Int32 WorkerOMRProcessor_GetRecognitionEngine(SatelliteHandle pObject, out Int32 recognitionEngine,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_SetMarkScheme")]
        internal static extern Int32 WorkerOMRProcessor_SetMarkScheme(SatelliteHandle pObject, Int32 markScheme,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetMarkScheme")]
        internal static extern Int32 WorkerOMRProcessor_GetMarkScheme(SatelliteHandle pObject, out Int32 markScheme,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_SetMultiSegmentReadDirection")]
        internal static extern Int32 WorkerOMRProcessor_SetMultiSegmentReadDirection(SatelliteHandle pObject, Int32 MultiSegmentReadDirection,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetMultiSegmentReadDirection")]
        internal static extern Int32 WorkerOMRProcessor_GetMultiSegmentReadDirection(SatelliteHandle pObject, out Int32 MultiSegmentReadDirection,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_SetAnalysisComparisonMethod")]
        internal static extern Int32 WorkerOMRProcessor_SetAnalysisComparisonMethod(SatelliteHandle pObject, Int32 ComparisonMethod,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetAnalysisComparisonMethod")]
        internal static extern Int32 WorkerOMRProcessor_GetAnalysisComparisonMethod(SatelliteHandle pObject, out Int32 ComparisonMethod,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The delimiter is set as a UTF-16 string and read back with the StringBuilder
        /// buffer-and-size pattern.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_SetMultiMarkDelimiter", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerOMRProcessor_SetMultiMarkDelimiter(SatelliteHandle pObject, string value,
        [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetMultiMarkDelimiter", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerOMRProcessor_GetMultiMarkDelimiter(SatelliteHandle pObject, StringBuilder value, Int32 valueBufferSize,
        [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Bubble shape, area adjustment method and orientation are likewise plain Int32 settings.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_SetBubbleShape")]
        internal static extern Int32 WorkerOMRProcessor_SetBubbleShape(SatelliteHandle pObject, Int32 BubbleShape,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetBubbleShape")]
        internal static extern Int32 WorkerOMRProcessor_GetBubbleShape(SatelliteHandle pObject, out Int32 BubbleShape,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_SetSingleBubbleAreaAdjustmentMethod")]
        internal static extern Int32 WorkerOMRProcessor_SetSingleBubbleAreaAdjustmentMethod(SatelliteHandle pObject, Int32 SingleBubbleAreaAdjustmentMethod,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetSingleBubbleAreaAdjustmentMethod")]
        internal static extern Int32 WorkerOMRProcessor_GetSingleBubbleAreaAdjustmentMethod(SatelliteHandle pObject, out Int32 SingleBubbleAreaAdjustmentMethod,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_SetOrientation")]
        internal static extern Int32 WorkerOMRProcessor_SetOrientation(SatelliteHandle pObject, Int32 Orientation,
                [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetOrientation")]
        internal static extern Int32 WorkerOMRProcessor_GetOrientation(SatelliteHandle pObject, out Int32 Orientation,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Unlike the other ReadFromStream imports, this one also takes StreamLength, so the caller
        /// supplies the length of the string explicitly.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_ReadFromStream", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerOMRProcessor_ReadFromStream(SatelliteHandle pObject, string stream, Int32 StreamLength,
                      [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The written stream comes back as a raw IntPtr for the caller to read.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_WriteToStream", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerOMRProcessor_WriteToStream(SatelliteHandle pObject, out IntPtr stream,
                 [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Takes the form image handle to analyze.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_AnalyzeField")]
        internal static extern Int32 WorkerOMRProcessor_AnalyzeField(SatelliteHandle pObject,SatelliteHandle formImage,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Both compute imports take only the processor handle, so they work from state the
        /// processor already holds.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_ComputeFieldResults")]
        internal static extern Int32 WorkerOMRProcessor_ComputeFieldResults(SatelliteHandle pObject,
               [In, Out] ErrorInfo errorInfo);
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_ComputeFieldResultsSimplified")]
        internal static extern Int32 WorkerOMRProcessor_ComputeFieldResultsSimplified(SatelliteHandle pObject,
              [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The result getters below take no image argument, so they read state held in the
        /// processor object. This one writes out the field's rectangle.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetFieldResultArea")]
        internal static extern Int32 WorkerOMRProcessor_GetFieldResultArea(SatelliteHandle pObject, out Int32 X, out Int32 Y, out Int32 Width, out Int32 Height,
               [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// The result text is copied into the StringBuilder buffer, which must be sized as for the
        /// other getters. Confidence and segmentError come back as Int32 values.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetFieldSegmentResult", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerOMRProcessor_GetFieldSegmentResult(SatelliteHandle pObject, Int32 segmentIndex, StringBuilder result, Int32 resultBufferSize,
        out Int32 segmentConfidence,out Int32 segmentError,
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// Writes the number of multi-mark results for one segment, along with that segment's error
        /// value.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetFieldSegmentMultiMarkResultCount")]
        internal static extern Int32 WorkerOMRProcessor_GetFieldSegmentMultiMarkResultCount(SatelliteHandle pObject, Int32 segmentIndex,
               out Int32 multiMarkCount,out Int32 segmentError,
               [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// multiMarkIndex picks one of the entries counted by GetFieldSegmentMultiMarkResultCount,
        /// and the text goes into the caller's buffer.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetFieldSegmentMultiMarkResult", CharSet = CharSet.Unicode)]
        internal static extern Int32 WorkerOMRProcessor_GetFieldSegmentMultiMarkResult(SatelliteHandle pObject, Int32 segmentIndex, Int32 multiMarkIndex,  StringBuilder result, Int32 resultBufferSize,
        out Int32 segmentError, 
                [In, Out] ErrorInfo errorInfo);
        /// <summary>
        /// For one bubble, writes its rectangle plus a density and a state, all as Int32 values.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerOMRProcessor_GetSegmentBubbleResult")]
        internal static extern Int32 WorkerOMRProcessor_GetSegmentBubbleResult(SatelliteHandle pObject, Int32 segmentIndex, Int32 bubbleIndex, 
               out Int32 X, out Int32 Y, out Int32 Width, out Int32 Height, out Int32 markDensity, out Int32 markState,
               [In, Out] ErrorInfo errorInfo);
        
        /// <summary>
        /// Same constructor shape as the others, with the worker handle marked [In] explicitly.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFieldTypeProcessor_Constructor")]
        internal static extern Int32 WorkerFieldTypeProcessor_Constructor([In] WorkerHandle worker, out SatelliteHandle pObject,
       [In, Out] ErrorInfo errorInfo);

        /// <summary>
        /// modelData goes in as a byte array of U1 elements, and [In] only means nothing is copied
        /// back. modelDataSize must not exceed the array length; a 4096-byte array, for example, is
        /// passed with 4096.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFieldTypeProcessor_LoadModel")]
        internal static extern Int32 WorkerFieldTypeProcessor_LoadModel([In] SatelliteHandle pObject,
       [In, MarshalAs(UnmanagedType.LPArray, ArraySubType= UnmanagedType.U1)] byte[] modelData, [In] Int32 modelDataSize,
       [In, Out] ErrorInfo errorInfo);

        /// <summary>
        /// fieldPixelData is a raw pointer, so its memory must stay valid during the call. The
        /// three confidences come back as floats.
        /// </summary>
        [DllImport("Drarivan.FormFix5.Common.5.2.0.108.ssm", EntryPoint = "WorkerFieldTypeProcessor_Identify")]
        internal static extern Int32 WorkerFieldTypeProcessor_Identify([In] SatelliteHandle pObject,
       [In] IntPtr fieldPixelData,
       out float ocrConfidence, out float icrConfidence, out float noneConfidence,
       [In, Out] ErrorInfo errorInfo);


        /// <summary>
        /// Guards workerDllLoaded and workerLoader. Both load and unload take it, so one thread
        /// cannot terminate the loader while another initializes it.
        /// </summary>
        private static readonly object syncLock = new object();
        /// <summary>
        /// Set only after WorkerLoaderInitialize returns without throwing, and cleared only after
        /// WorkerLoaderTerminate returns. It is read and written only under syncLock.
        /// </summary>
        static bool workerDllLoaded = false;

        /// <summary>
        /// The component GUID used for load protection on the extracted worker DLL.
        /// </summary>
        private const string pegasusComponentGuid = "{8406A515-8263-40b2-A47E-E21FEC48F9ED}";

        /// <summary>
        /// Replaced by a new WorkerLoader on every load attempt made while workerDllLoaded is
        /// false, including a retry after a failure. It stays null until the first such attempt.
        /// </summary>
        static WorkerLoader workerLoader = null;

        /// <summary>
        /// Private, so the class is never instantiated; all of its members are static.
        /// </summary>
        private WorkerImports()
        {
        }

        /// <returns>The name of the FormFix Worker DLL that is given as a resource in this assembly.</returns>
        private static string GetWorkerDllName()
        {
            // Must stay identical to the library name in every DllImport attribute above, because
            // this is the file name handed to the loader. The two must be changed together.
            return "Drarivan.FormFix5.Common.5.2.0.108.ssm";
        }

        /// <returns>The name of the Worker DLL resource that is linked in this assembly.</returns>
        private static string GetWorkerDllResourceName()
        {
            // IntPtr.Size reflects the process, not the operating system: a 32-bit process on a
            // 64-bit system still sees 4 and gets this resource.
            if (4 == IntPtr.Size) // 32-bit process
            {
                return "Drarivan.FormFixSdk.Drarivan.FormFix5.Common.5.2.0.108.ssm";
            }
            else if (8 == IntPtr.Size) // 64-bit process
            {
                // In a 64-bit process IntPtr.Size is 8, so the resource name carrying Common64 is
                // returned.
                return "Drarivan.FormFixSdk.Drarivan.FormFix5.Common64.5.2.0.108.ssm";
            }
            // Any other pointer size ends here with PlatformNotSupportedException rather than a
            // resource name.
            throw new PlatformNotSupportedException();
        }

        /// <summary>
        /// Method that loads in the worker dll from resource.
        /// </summary>
        internal static void LoadWorkerDllFromResource()
        {
            // The lock makes checking workerDllLoaded and initializing one step, so two threads
            // entering together cannot both initialize.
            lock (syncLock)
            {
                // A fresh loader is created on every call until one succeeds, so a failed attempt
                // leaves no partly initialized loader to reuse. Once loaded, later calls skip this
                // and keep the existing loader.
                if (!workerDllLoaded)
                {
                    workerLoader = new WorkerLoader();
                }
                try
                {
                    // The same flag is checked again inside the try, so only a
                    // WorkerLoaderException from initialization is caught. A failure in the
                    // constructor above escapes unchanged.
                    if (!workerDllLoaded)
                    {
                        // Passes the shared library name, the component GUID and the resource name
                        // for this process's bitness. A PlatformNotSupportedException from the
                        // resource name lookup is not a WorkerLoaderException, so it leaves the
                        // method uncaught.
                        workerLoader.WorkerLoaderInitialize(GetWorkerDllName(), pegasusComponentGuid, GetWorkerDllResourceName());
                        // Set only after initialization returns, so a throw leaves the flag false
                        // and the next call retries with a new loader.
                        workerDllLoaded = true;
                    }
                }
                catch (WorkerLoaderException)
                {
                    // if the file was written out to a temp dir but we got an exception, then something
                    // probably goofy with their system
                    if (File.Exists(workerLoader.GetExtractionNameAndPath()))
                    {
                        // A file at the extraction path means the resource was written out but
                        // initialization still failed. The caller then gets an exception with
                        // ErrorNumber.ComponentInitialization instead of the loader's own
                        // exception.
                        throw new FormFixException(ErrorNumber.ComponentInitialization, "Could not initialize FormFix, are all of the correct files on this PC?");
                    }
                    else
                    {
                        // With no extracted file, the bare throw rethrows the original
                        // WorkerLoaderException with its stack trace intact.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Terminates the worker loader if the worker dll was loaded.
        /// </summary>
        internal static void UnloadWorkerDll()
        {
            // Uses the same lock as loading, so an unload cannot interleave with a load in
            // progress.
            lock (syncLock)
            {
                // Calling this when nothing is loaded, or a second time, does nothing.
                if (workerDllLoaded)
                {
                    // If termination throws, the flag stays true and the loader is kept. A later
                    // unload then tries again, and a later load does not re-initialize.
                    workerLoader.WorkerLoaderTerminate();
                    // Clearing the flag lets a later LoadWorkerDllFromResource create a new loader
                    // and initialize again.
                    workerDllLoaded = false;
                }
            }
        }

    }
}

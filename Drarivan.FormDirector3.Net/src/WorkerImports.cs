/*
 * Declares the managed bindings to a native worker library and loads that library from an embedded
 * resource. Callback setters hand managed delegates to native code, which calls them with form-set
 * and form-definition items; the file imports open, parse and close files by raw handle, and the
 * writer imports, named in Begin, Write and End groups, mirror those same callback groups. Every
 * import binds by one fixed file name on its first call, and LoadWorkerDllFromResource hands that
 * same name to the loader, so a caller that relies on it must call it before the first import. The
 * loader instance and a loaded flag are static state shared by the load and unload helpers under
 * one lock.
 */
using System;
using System.Runtime.InteropServices;

namespace Drarivan.FormDirectorSdk
{
    /// <summary>
    /// Holds only static members and cannot be instantiated, so every binding and helper is reached
    /// through the class name; the int values the imports return are handed back to callers
    /// unchanged.
    /// </summary>
    internal class WorkerImports
    {
        // The GUID of the Worker object
        private const string formDirectorGuid = "{879E91CC-CC71-465c-8FA8-CBD2BE0574D2}";

        // Variable to dynamically load the worker
        private static object _workerImportLock = new Object();
        /// <summary>
        /// Null until the first LoadWorkerDllFromResource call; afterwards it keeps referring to
        /// the last loader created, even after UnloadWorkerDll has terminated it.
        /// </summary>
        private static Drarivan.Loader.Net.WorkerLoader workerLoader;
        /// <summary>
        /// Read and written only while holding _workerImportLock; it turns true only after
        /// WorkerLoaderInitialize returns normally, so a failed initialization leaves it false and
        /// the next load call starts over with a fresh loader.
        /// </summary>
        private static bool workerDllLoaded = false;

        /// <summary>
        /// Private constructor keeps other code from creating instances of this static-only holder.
        /// </summary>
        private WorkerImports()
        {
        }

        // Open mode of the worker's form definition files; FormSetFile passes 0 for the same parameter.
        internal enum WorkerXffOpenFileMode
        {
            /// <summary>
            /// No import below takes this enum type; their open parameters are plain int, so a
            /// caller passing this value casts it, giving 0.
            /// </summary>
            PRIVATE = 0
        }

        #region Callback Import Imports
        /// Worker.FormSetEvent
        internal delegate void FormSetEvent(
            [In] IntPtr Instance,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string version,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string name,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string xmlns);

        /// <summary>
        /// Each setter gives a managed delegate to native code. The garbage collector does not see
        /// the native copy, so the caller must keep its own reference to the delegate for as long
        /// as the worker may call it; if the delegate is collected, a later callback goes through a
        /// dead function pointer. Strings given to the handler are converted from native UTF-16 on
        /// each call.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetFormSetEvent")]
        internal static extern void WorkerSetFormSetEvent(
            WorkerHandle worker, 
            FormSetEvent pfnCB, 
            IntPtr dwUser);


        /// Worker.FormSetFormDefinitionEvent
        internal delegate void FormSetFormDefinitionEvent(
            [In] IntPtr Instance,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string filename);

        /// <summary>
        /// Callback carrying one file name per call; the string is turned into a new managed string
        /// before the handler runs, so the handler may keep it after returning.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetFormSetFormDefinitionEvent")]
        internal static extern void WorkerSetFormSetFormDefinitionEvent(
            WorkerHandle worker, 
            FormSetFormDefinitionEvent pfnCB, 
            IntPtr dwUser);


        /// Worker.FormSetOperationEvent
        internal delegate void FormSetOperationEvent(
            [In] IntPtr Instance,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string type,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string content);

        /// <summary>
        /// The form-set operation, identification and other-data callbacks share one shape, a type
        /// string and a content string, so one handler method fits all three; only the setter it is
        /// given decides which kind of item it receives.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetFormSetOperationEvent")]
        internal static extern void WorkerSetFormSetOperationEvent(
            WorkerHandle worker, 
            FormSetOperationEvent pfnCB, 
            IntPtr dwUser);


        /// Worker.FormSetIdentificationEvent
        internal delegate void FormSetIdentificationEvent(
            [In] IntPtr Instance,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string type,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string content);

        /// <summary>
        /// The matching writer, WorkerWriteFormSetIdentification, is the one form-set writer
        /// without its own Begin and End collection imports.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetFormSetIdentificationEvent")]
        internal static extern void WorkerSetFormSetIdentificationEvent(
            WorkerHandle worker, 
            FormSetIdentificationEvent pfnCB, 
            IntPtr dwUser);


        /// Worker.FormSetOtherDataItemEvent
        internal delegate void FormSetOtherDataItemEvent(
            [In] IntPtr Instance,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string type,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string content);

        /// <summary>
        /// The writer side has WorkerWriteFormSetOtherDataItem with its own Begin and End
        /// collection imports.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetFormSetOtherDataItemEvent")]
        internal static extern void WorkerSetFormSetOtherDataItemEvent(
            WorkerHandle worker, 
            FormSetOtherDataItemEvent pfnCB, 
            IntPtr dwUser);


        /// Worker.FormDefEvent
        internal delegate void FormDefEvent(
            [In] IntPtr Instance,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string version,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string name,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string xmlns);

        /// <summary>
        /// Same version, name and xmlns shape as FormSetEvent, so the two can be told apart only by
        /// which setter registered the handler.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetFormDefEvent")]
        internal static extern void WorkerSetFormDefEvent(
            WorkerHandle worker, 
            FormDefEvent pfnCB, 
            IntPtr dwUser);


        /// Worker.FormDefFieldEvent
        internal delegate void FormDefFieldEvent(
            [In] IntPtr Instance,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string name,
            [In] int x,
            [In] int y,
            [In] int width,
            [In] int height,
            [Out] out int fieldId);

        /// <summary>
        /// The handler must assign fieldId through its out parameter; the marshaller copies that
        /// int back to the native caller when the handler returns. The construction, operation and
        /// other-data callbacks that follow each take an int fieldId, so the ids a handler hands
        /// out here are what it has to match them against. Position and size arrive in the same x,
        /// y, width, height order that WorkerBeginFormField takes.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetFormDefFieldEvent")]
        internal static extern void WorkerSetFormDefFieldEvent(
            WorkerHandle worker, 
            FormDefFieldEvent pfnCB, 
            IntPtr dwUser);


        /// Worker.FormDefFieldConstructionEvent
        internal delegate void FormDefFieldConstructionEvent(
            [In] IntPtr Instance,
            [In] int fieldId,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string type,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string content);

        /// <summary>
        /// Receives a fieldId plus type and content; the writer counterpart
        /// WorkerWriteFormFieldConstruction takes only type and content, with no field id.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetFormDefFieldConstructionEvent")]
        internal static extern void WorkerSetFormDefFieldConstructionEvent(
            WorkerHandle worker, 
            FormDefFieldConstructionEvent pfnCB, 
            IntPtr dwUser);


        /// Worker.FormDefFieldOperationEvent
        internal delegate void FormDefFieldOperationEvent(
            [In] IntPtr Instance,
            [In] int fieldId,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string type,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string content);

        /// <summary>
        /// Same fieldId, type and content order as the construction callback.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetFormDefFieldOperationEvent")]
        internal static extern void WorkerSetFormDefFieldOperationEvent(
            WorkerHandle worker, 
            FormDefFieldOperationEvent pfnCB, 
            IntPtr dwUser);


        /// Worker.FormDefFieldOtherDataItemEvent
        internal delegate void FormDefFieldOtherDataItemEvent(
            [In] IntPtr Instance,
            [In] int fieldId,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string type,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string content);

        /// <summary>
        /// Same argument order as the two field callbacks above.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetFormDefFieldOtherDataItemEvent")]
        internal static extern void WorkerSetFormDefFieldOtherDataItemEvent(
            WorkerHandle worker, 
            FormDefFieldOtherDataItemEvent pfnCB, 
            IntPtr dwUser);


        /// Worker.FormDefTemplateImageEvent
        internal delegate void FormDefTemplateImageEvent(
            [In] IntPtr Instance,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string type,
            [In] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=3)] byte[] compressedImage,
            [In] int length,
            [In] int imgWidth,
            [In] int imgHeight,
            [In] float resX,
            [In] float resY);

        /// <summary>
        /// SizeParamIndex counts parameters from zero: Instance is 0, type 1, compressedImage 2 and
        /// length 3, so the marshaller reads length to decide how many bytes to copy into the
        /// managed array. For example, a call with length 4096 gives the handler a 4096-element
        /// array; width, height and resolution arrive separately and play no part in the sizing.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetFormDefTemplateImageEvent")]
        internal static extern void WorkerSetFormDefTemplateImageEvent(
            WorkerHandle worker, 
            FormDefTemplateImageEvent pfnCB, 
            IntPtr dwUser);


        /// Worker.FormDefOperationEvent
        internal delegate void FormDefOperationEvent(
            [In] IntPtr Instance,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string type,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string content);

        /// <summary>
        /// Form-definition level operations, as type and content strings.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetFormDefOperationEvent")]
        internal static extern void WorkerSetFormDefOperationEvent(
            WorkerHandle worker, 
            FormDefOperationEvent pfnCB, 
            IntPtr dwUser);


        /// Worker.FormDefOtherDataItemEvent
        internal delegate void FormDefOtherDataItemEvent(
            [In] IntPtr Instance,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string type,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string content);

        /// <summary>
        /// Last callback setter; none of the setters return a status, so a failed registration
        /// cannot be seen from managed code.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetFormDefOtherDataItemEvent")]
        internal static extern void WorkerSetFormDefOtherDataItemEvent(
            WorkerHandle worker, 
            FormDefOtherDataItemEvent pfnCB, 
            IntPtr dwUser);
        #endregion Callback Import Imports

        #region Worker Imports
        /// <summary>
        /// Creates the worker and returns its handle through the out parameter; most other imports
        /// take that handle as their first argument. pfnDR is a delegate passed into native code,
        /// so the same lifetime rule as for the callback setters applies: the caller must keep it
        /// referenced while the worker can call it. Both strings go over as native wide strings.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerInitialize")]
        internal static extern int WorkerInitialize(
            [Out] out WorkerHandle worker, 
            [In] [MarshalAs(UnmanagedType.LPWStr)] string componentName,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string additionalDebugLogLines,
            [In] DesignRunProc pfnDR, 
            IntPtr pUser);
        /// <summary>
        /// The bool return uses default interop marshalling, a 4-byte Win32 BOOL, so native code
        /// sees nonzero for true and zero for false.
        /// </summary>
        internal delegate bool DesignRunProc(IntPtr dwID);


        /// <summary>
        /// Takes a raw IntPtr rather than a WorkerHandle, so a caller has to pass the underlying
        /// pointer value itself.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerDestroy")]
        internal static extern int WorkerDestroy(
            IntPtr workerPtr);
        

        /// <summary>
        /// Takes no arguments at all, so its answer cannot depend on a particular worker handle;
        /// the bool is marshalled as a 4-byte BOOL.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerCanDestroy")]
        internal static extern bool WorkerCanDestroy();
        
        /// <summary>
        /// Takes only the handle, as does WorkerDeleteReference below.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerAddReference")]
        internal static extern int WorkerAddReference(
            WorkerHandle worker);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerDeleteReference")]
        internal static extern int WorkerDeleteReference(
            WorkerHandle worker);
        
        /// <summary>
        /// The fetched value comes back through pVal, separate from the int return, so callers read
        /// pVal for the setting itself.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerGetEvalMode")]
        internal static extern int WorkerGetEvalMode(
            WorkerHandle worker,
            [Out] out int pVal);
        
        /// <summary>
        /// EvaluationMode is passed by value as its underlying integer.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetEvalMode")]
        internal static extern int WorkerSetEvalMode(
            WorkerHandle worker,
            EvaluationMode mode);
        
        /// <summary>
        /// No MarshalAs is given here, so CharSet.Unicode is what makes the string go over as a
        /// UTF-16 pointer; without it the default DllImport charset would convert the string to
        /// ANSI.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetOEMLicenseKey", CharSet=CharSet.Unicode)]
        internal static extern int WorkerSetOEMLicenseKey(
            WorkerHandle worker,
            // In
            string unlockString);
        
        /// <summary>
        /// Relies on CharSet.Unicode in the same way as WorkerSetOEMLicenseKey to pass solutionName
        /// as UTF-16.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetSolutionName", CharSet=CharSet.Unicode)]
        internal static extern int WorkerSetSolutionName(
            WorkerHandle worker,
            string solutionName);
        
        /// <summary>
        /// Four separate unsigned 32-bit values passed by value, in the order dw1 to dw4.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetSolutionKey")]
        internal static extern int WorkerSetSolutionKey(
            WorkerHandle worker,
            // In
            UInt32 dw1,
            UInt32 dw2,
            UInt32 dw3,
            UInt32 dw4);
        
        /// <summary>
        /// The debug getter and setter exchange the setting as a plain int.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerGetDebug")]
        internal static extern int WorkerGetDebug(
            WorkerHandle worker,
            [Out] out int pVal);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetDebug")]
        internal static extern int WorkerSetDebug(
            WorkerHandle worker,
            int newVal);
        
        /// <summary>
        /// The BStr out parameter makes the marshaller build a managed string from the returned
        /// BSTR and then free the native BSTR, so the caller gets an ordinary string and has
        /// nothing to release.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerGetDebugLogFile")]
        internal static extern int WorkerGetDebugLogFile(
            WorkerHandle worker,
            [Out] [MarshalAs(UnmanagedType.BStr)] out string pVal);
        
        /// <summary>
        /// For the input direction the marshaller allocates a temporary BSTR from newVal and frees
        /// it once the call returns, so native code cannot hold on to that buffer after the call.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetDebugLogFile")]
        internal static extern int WorkerSetDebugLogFile(
            WorkerHandle worker,
            [In] [MarshalAs(UnmanagedType.BStr)] string newVal);
        
        /// <summary>
        /// Error level getter and setter follow the same out int and by-value int pattern as the
        /// debug pair.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerGetErrorLevel")]
        internal static extern int WorkerGetErrorLevel(
            WorkerHandle worker,
            [Out] out int pVal);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetErrorLevel")]
        internal static extern int WorkerSetErrorLevel(
            WorkerHandle worker,
            int newVal);
        
        /// <summary>
        /// The file handle comes back as a raw IntPtr for the parse imports,
        /// WorkerSetWriterFileHandle and WorkerCloseFile; the marshaller neither tracks nor
        /// releases it, so closing it is left to WorkerCloseFile.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerOpenFileForRead")]
        internal static extern int WorkerOpenFileForRead(
            WorkerHandle worker,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string filename,
            [Out] out IntPtr fileHandle,
            int safetyLevel,
            int fileType);
        
        /// <summary>
        /// Same parameters as WorkerOpenFileForRead, including the int safetyLevel and fileType
        /// values.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerOpenFileForReadWrite")]
        internal static extern int WorkerOpenFileForReadWrite(
            WorkerHandle worker,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string filename,
            [Out] out IntPtr fileHandle,
            int safetyLevel,
            int fileType);
        
        /// <summary>
        /// Takes back a handle produced by one of the two open imports.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerCloseFile")]
        internal static extern int WorkerCloseFile(
            WorkerHandle worker,
            IntPtr fileHandle);
        
        /// <summary>
        /// newFilename comes back as a raw pointer, not a string: the marshaller neither converts
        /// nor frees it, so the caller reads the text from native memory itself.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerCreateNewFormDefinitionFile")]
        internal static extern int WorkerCreateNewFormDefinitionFile(
            WorkerHandle worker,
            // In
            [In] [MarshalAs(UnmanagedType.LPWStr)] string formsetFilename,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string prefix,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string suffix,
            [Out] out IntPtr newFilename);
        
        /// <summary>
        /// No out parameter here; the form-set callbacks set above are the route declared in this
        /// file by which form-set items can reach managed code.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerParseFormSetFile")]
        internal static extern int WorkerParseFormSetFile(
            WorkerHandle worker,
            // In
            IntPtr fileHandle);
        
        /// <summary>
        /// Form definition counterpart; the FormDef callbacks above are the matching route for its
        /// items.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerParseFormDefinitionFile")]
        internal static extern int WorkerParseFormDefinitionFile(
            WorkerHandle worker,
            // In
            IntPtr fileHandle);
        
        /// <summary>
        /// None of the writer imports below take a file handle argument, so this is the only place
        /// a handle is given to the writer side.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerSetWriterFileHandle")]
        internal static extern int WorkerSetWriterFileHandle(
            WorkerHandle worker,
            IntPtr fileHandle);
        
        /// <summary>
        /// Opens the form-set writer group that WorkerEndFormSetFile closes by name; the collection
        /// imports that follow each have their own Begin and End pair.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerBeginFormSetFile")]
        internal static extern int WorkerBeginFormSetFile(
            WorkerHandle worker,
            // In
            [In] [MarshalAs(UnmanagedType.LPWStr)] string name);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerEndFormSetFile")]
        internal static extern int WorkerEndFormSetFile(
            WorkerHandle worker);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerBeginFormSetFormDefinitionCollection")]
        internal static extern int WorkerBeginFormSetFormDefinitionCollection(
            WorkerHandle worker);
        
        /// <summary>
        /// Takes a single content string, unlike the other form-set write imports, which take a
        /// type and content pair.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerWriteFormSetFormDefinition")]
        internal static extern int WorkerWriteFormSetFormDefinition(
            WorkerHandle worker,
            // In
            [In] [MarshalAs(UnmanagedType.LPWStr)] string content);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerEndFormSetFormDefinitionCollection")]
        internal static extern int WorkerEndFormSetFormDefinitionCollection(
            WorkerHandle worker);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerBeginFormSetOperationCollection")]
        internal static extern int WorkerBeginFormSetOperationCollection(
            WorkerHandle worker);
        
        /// <summary>
        /// Type and content pair, matching the shape of FormSetOperationEvent.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerWriteFormSetOperation")]
        internal static extern int WorkerWriteFormSetOperation(
            WorkerHandle worker,
            // In
            [In] [MarshalAs(UnmanagedType.LPWStr)] string type,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string content);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerEndFormSetOperationCollection")]
        internal static extern int WorkerEndFormSetOperationCollection(
            WorkerHandle worker);
        
        /// <summary>
        /// Type and content pair with no collection wrapper, matching FormSetIdentificationEvent.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerWriteFormSetIdentification")]
        internal static extern int WorkerWriteFormSetIdentification(
            WorkerHandle worker,
            // In
            [In] [MarshalAs(UnmanagedType.LPWStr)] string type,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string content);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerBeginFormSetOtherDataItemCollection")]
        internal static extern int WorkerBeginFormSetOtherDataItemCollection(
            WorkerHandle worker);
        
        /// <summary>
        /// Type and content pair, matching FormSetOtherDataItemEvent.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerWriteFormSetOtherDataItem")]
        internal static extern int WorkerWriteFormSetOtherDataItem(
            WorkerHandle worker,
            // In
            [In] [MarshalAs(UnmanagedType.LPWStr)] string type,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string content);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerEndFormSetOtherDataItemCollection")]
        internal static extern int WorkerEndFormSetOtherDataItemCollection(
            WorkerHandle worker);
        
        /// <summary>
        /// Form-file writer group, parallel to the form-set group but with field and template image
        /// collections under it.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerBeginFormFile")]
        internal static extern int WorkerBeginFormFile(
            WorkerHandle worker,
            // In
            [In] [MarshalAs(UnmanagedType.LPWStr)] string name);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerEndFormFile")]
        internal static extern int WorkerEndFormFile(
            WorkerHandle worker);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerBeginFormFieldCollection")]
        internal static extern int WorkerBeginFormFieldCollection(
            WorkerHandle worker);
        
        /// <summary>
        /// Fields are written without an id: name, x, y, width and height go in the same order
        /// FormDefFieldEvent delivers them, and the construction, operation and other-data writes
        /// for a field take only type and content.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerBeginFormField")]
        internal static extern int WorkerBeginFormField(
            WorkerHandle worker,
            // In
            [In] [MarshalAs(UnmanagedType.LPWStr)] string name,
            int x,
            int y,
            int width,
            int height);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerWriteFormFieldConstruction")]
        internal static extern int WorkerWriteFormFieldConstruction(
            WorkerHandle worker,
            // In
            [In] [MarshalAs(UnmanagedType.LPWStr)] string type,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string content);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerBeginFormFieldOperationCollection")]
        internal static extern int WorkerBeginFormFieldOperationCollection(
            WorkerHandle worker);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerWriteFormFieldOperation")]
        internal static extern int WorkerWriteFormFieldOperation(
            WorkerHandle worker,
            // In
            [In] [MarshalAs(UnmanagedType.LPWStr)] string type,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string content);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerEndFormFieldOperationCollection")]
        internal static extern int WorkerEndFormFieldOperationCollection(
            WorkerHandle worker);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerBeginFormFieldOtherDataItemCollection")]
        internal static extern int WorkerBeginFormFieldOtherDataItemCollection(
            WorkerHandle worker);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerWriteFormFieldOtherDataItem")]
        internal static extern int WorkerWriteFormFieldOtherDataItem(
            WorkerHandle worker,
            // In
            [In] [MarshalAs(UnmanagedType.LPWStr)] string type,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string content);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerEndFormFieldOtherDataItemCollection")]
        internal static extern int WorkerEndFormFieldOtherDataItemCollection(
            WorkerHandle worker);
        
        /// <summary>
        /// Closes a single field by name, while WorkerEndFormFieldCollection below closes the field
        /// collection.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerEndFormField")]
        internal static extern int WorkerEndFormField(
            WorkerHandle worker);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerEndFormFieldCollection")]
        internal static extern int WorkerEndFormFieldCollection(
            WorkerHandle worker);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerBeginFormTemplateImageCollection")]
        internal static extern int WorkerBeginFormTemplateImageCollection(
            WorkerHandle worker);
        
        /// <summary>
        /// The byte array is passed as a pointer to its data; length, at parameter index 3 as
        /// SizeParamIndex names it (worker 0, type 1, compressedData 2, length 3), tells native
        /// code how many bytes to use, so it must not exceed the array's length.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerWriteFormTemplateImage")]
        internal static extern int WorkerWriteFormTemplateImage(
            WorkerHandle worker,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string type,
            [In] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=3)] 
            byte[] compressedData,
            [In] int length,
            [In] int width,
            [In] int height,
            [In] float xres,
            [In] float yres);

        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerEndFormTemplateImageCollection")]
        internal static extern int WorkerEndFormTemplateImageCollection(
            WorkerHandle worker);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerBeginFormOperationCollection")]
        internal static extern int WorkerBeginFormOperationCollection(
            WorkerHandle worker);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerWriteFormOperation")]
        internal static extern int WorkerWriteFormOperation(
            WorkerHandle worker,
            // In
            [In] [MarshalAs(UnmanagedType.LPWStr)] string type,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string content);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerEndFormOperationCollection")]
        internal static extern int WorkerEndFormOperationCollection(
            WorkerHandle worker);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerBeginFormOtherDataItemCollection")]
        internal static extern int WorkerBeginFormOtherDataItemCollection(
            WorkerHandle worker);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerWriteFormOtherDataItem")]
        internal static extern int WorkerWriteFormOtherDataItem(
            WorkerHandle worker,
            // In
            [In] [MarshalAs(UnmanagedType.LPWStr)] string type,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string content);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerEndFormOtherDataItemCollection")]
        internal static extern int WorkerEndFormOtherDataItemCollection(
            WorkerHandle worker);
        
        /// <summary>
        /// The image comes back as a native buffer pointer plus size and resolution through ref
        /// parameters; to pass it to WorkerWriteFormTemplateImage, which takes a byte[], the caller
        /// has to copy length bytes into a managed array, for example with Marshal.Copy.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerImportFromHdib")]
        internal static extern int WorkerImportFromHdib(
            WorkerHandle worker,
            ref IntPtr compressedData,
            ref int length,
            ref int imageWidth,
            ref int imageHeight,
            ref float imageXres,
            ref float imageYres,
            IntPtr hdib);
        
        /// <summary>
        /// Same outputs as WorkerImportFromHdib, taking a bitmap handle as the source instead.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerImportFromHbitmap")]
        internal static extern int WorkerImportFromHbitmap(
            WorkerHandle worker,
            ref IntPtr compressedData,
            ref int length,
            ref int imageWidth,
            ref int imageHeight,
            ref float imageXres,
            ref float imageYres,
            IntPtr hbitmap);
        
        /// <summary>
        /// Takes the image as a BitmapInfo by reference plus a palette array; [In, Out] makes the
        /// array contents go to native code and come back after the call.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerImportFromImage")]
        internal static extern int WorkerImportFromImage(
            WorkerHandle worker,
            ref IntPtr compressedData,
            ref int length,
            ref int imageWidth,
            ref int imageHeight,
            ref float imageXres,
            ref float imageYres,
            ref BitmapInfo bmpInfo,
            [In, Out] RGBQUAD[] pPalette);
        
        /// <summary>
        /// SizeParamIndex 2 names length (worker 0, compressedData 1, length 2), and the created
        /// handle returns through the ref IntPtr as a raw handle the marshaller will not release.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerExportToHdib")]
        internal static extern int WorkerExportToHdib(
            WorkerHandle worker,
            [In] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=2)] 
            byte[] compressedData,
            [In] int length,
            ref IntPtr hdib);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerExportToHbitmap")]
        internal static extern int WorkerExportToHbitmap(
            WorkerHandle worker,
            [In] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=2)] 
            byte[] compressedData,
            [In] int length,
            ref IntPtr hbitmap);
        
        /// <summary>
        /// Crop imports take the source image, a ref IntPtr for the result, then the rectangle as
        /// x, y, w and h.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerGetCropRectangleFromHdib")]
        internal static extern int WorkerGetCropRectangleFromHdib(
            WorkerHandle worker,
            IntPtr hdib,
            ref IntPtr recthdib,
            int x,
            int y,
            int w,
            int h);
        
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerGetCropRectangleFromHbitmap")]
        internal static extern int WorkerGetCropRectangleFromHbitmap(
            WorkerHandle worker,
            IntPtr hbitmap,
            ref IntPtr recthbitmap,
            int x,
            int y,
            int w,
            int h);
        
        /// <summary>
        /// Image-based crop, taking the same BitmapInfo and palette pair as WorkerImportFromImage.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerGetCropRectangleFromImage")]
        internal static extern int WorkerGetCropRectangleFromImage(
            WorkerHandle worker,
            ref BitmapInfo bmpInfo,
            [In, Out] RGBQUAD[] pPalette,
            ref IntPtr recthbitmap,
            int x,
            int y,
            int w,
            int h);
        
        /// <summary>
        /// Accepts a raw pointer along with the worker; the IntPtr out and ref results above are
        /// the native allocations in this file that the marshaller leaves unreleased.
        /// </summary>
        [DllImport(@"Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerDeleteNativeMemory")]
        internal static extern void WorkerDeleteNativeMemory(
            WorkerHandle worker,
            IntPtr pMemToDelete);
        #endregion Worker Imports

        #region Helper Methods
        /// <summary>
        /// The plain file name matches the one in every DllImport attribute above and is the same
        /// in 32-bit and 64-bit processes; only the resource name differs.
        /// </summary>
        private static string GetWorkerDllName()
        {
            return "Drarivan.FormDirector3.Common.3.2.0.61.ssm";
        }

        private static string GetWorkerDllResourceName()
        {
            // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so a 64-bit host gets
            // the resource whose name contains Common64 and a 32-bit host the other.
            if (IntPtr.Size == 8)
                {
                return "Drarivan.FormDirectorSdk.Drarivan.FormDirector3.Common64.3.2.0.61.ssm";
                }
            else
                {
                return "Drarivan.FormDirectorSdk.Drarivan.FormDirector3.Common.3.2.0.61.ssm";
                }
        }
        
        internal static void LoadWorkerDllFromResource()
        {
            // Serializes load and unload across threads, so two first callers cannot both create
            // and initialize a loader.
            lock (_workerImportLock)
            {
                // A new loader is created only when the library is not loaded, so this field keeps
                // the loader that initialized it; UnloadWorkerDll terminates through whichever
                // loader is stored here.
                if (!workerDllLoaded)
                    workerLoader = new Drarivan.Loader.Net.WorkerLoader();
                try
                {
                    // Rechecked inside the try so a repeat call after success does nothing: the
                    // first call sets the flag, the second skips both creation and initialization.
                    if (!workerDllLoaded)
                    {
                        // Passes the fixed library name, the GUID constant and the
                        // bitness-specific resource name; if this throws, the flag stays false.
                        workerLoader.WorkerLoaderInitialize(
                            GetWorkerDllName(),
                            formDirectorGuid,
                            GetWorkerDllResourceName());
                        workerDllLoaded = true;
                    }
                }
                catch (Drarivan.Loader.Net.WorkerLoaderException)
                {
                    // After a loader failure the path the loader reports is checked: if a file
                    // exists there, the failure becomes an InternalErrorException with a fixed
                    // message and without the original exception attached; if not, the original
                    // WorkerLoaderException is rethrown with its stack trace kept.
                    if (System.IO.File.Exists(
                            workerLoader.GetExtractionNameAndPath()))
                    {
                        throw new InternalErrorException("Could not initialize FormDirector, are all of the correct files on this system?");
                    }
                    throw;
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Takes the same lock as the load path, so termination cannot run while another thread is
        /// initializing.
        /// </summary>
        internal static void UnloadWorkerDll()
        {
            lock (_workerImportLock)
            {
                // When nothing is loaded this does nothing, so repeated calls terminate the loader
                // only once.
                if (workerDllLoaded)
                {
                    workerLoader.WorkerLoaderTerminate();
                    // Cleared after termination so the next LoadWorkerDllFromResource creates and
                    // initializes a new loader; if WorkerLoaderTerminate throws, the flag stays
                    // true.
                    workerDllLoaded = false;
                }
            }
        }
        #endregion Helper Methods
   } //END of class WorkerImports

} //END of namespace Drarivan.FormDirectorSdk

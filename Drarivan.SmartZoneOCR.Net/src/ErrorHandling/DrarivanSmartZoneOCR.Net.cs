/*
 * Loads a native SmartZone OCR worker library and exposes its exported functions to managed code
 * as P/Invoke declarations, with reference-counted setup and teardown around them. Initialize and
 * Release share referenceCount, isLoaded and workerLoader, and both lock on the WorkerNative type
 * so that counting and loading happen as one step. The first Initialize creates a WorkerLoader and
 * initializes it with a worker name, a further resource string and a platform name. Later calls
 * only raise the count, and the Release that brings the count back to zero terminates the loader.
 * Each extern returns an int status. Handles and returned strings cross the boundary as IntPtr
 * values that callers pass back or convert themselves.
 */
namespace ErrorHandling {
using System;
using System.Drawing.Imaging;
using System.Drawing;
using Drarivan.Loader.Net;
using Drarivan.SmartZoneOCRSdk;

using System.Runtime.InteropServices;


#region DrarivanSmartZoneOCRNet

    /// <summary>
    /// Static holder for the native bindings and the shared loader state; it has no instance
    /// members.
    /// </summary>
    internal class WorkerNative
    {
        private const string LoaderId = "{BD58ACB7-9795-48C9-84DC-0AEA4D18B5A5}";

        /// <summary>
        /// The runtime resolves this file name when any extern below is first called, not when the
        /// class loads. A missing or unloadable library therefore shows up as an exception at that
        /// first call.
        /// </summary>
        private const string WorkerLibrary = "Drarivan.SmartZoneOCR5.Common.5.0.0.38.ssm";

        /// <summary>
        /// Assigned only in Initialize when nothing is loaded yet, and never reset to null by
        /// Release. It is read again in Initialize's error path to ask for the extraction path.
        /// </summary>
        private static WorkerLoader workerLoader;

        /// <summary>
        /// Counts Initialize calls not yet matched by Release. It is raised at the start of every
        /// Initialize and lowered again if that call fails, so a failed Initialize leaves the count
        /// as it found it.
        /// </summary>
        private static int referenceCount = 0;
        /// <summary>
        /// True between a successful loader initialization and the Release that brings the count to
        /// zero. Only Initialize and Release change it, both inside the type lock.
        /// </summary>
        private static bool isLoaded = false;

        /// <summary>
        /// Native code receives this delegate through WorkerInitialize. If the native side keeps it
        /// after that call returns, the caller must hold a managed reference to it, or the garbage
        /// collector may reclaim it while native code can still call it.
        /// </summary>
        internal delegate bool WorkerCallback(IntPtr worker);
        
        /// <summary>
        /// Supplies the first argument to WorkerLoaderInitialize. The text comes from the resource
        /// table and is not a literal in this file.
        /// </summary>
        private static string GetWorkerName()
        {
            return ResourceStrings.GetString(5142);
        }

        /// <summary>
        /// IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so the process bitness at
        /// run time chooses which of the two resource strings is returned.
        /// </summary>
        private static string GetPlatformName()
        {
            if (IntPtr.Size == 8) return ResourceStrings.GetString(5227);
            return ResourceStrings.GetString(5367);
        }

        /// <summary>
        /// Yields the workspace handle through its out parameter. The name is marshalled as UTF-16,
        /// and callbackData is handed over as an opaque pointer.
        /// </summary>
        [DllImport(WorkerLibrary, EntryPoint = "WorkerInitialize", CharSet = CharSet.Unicode)]
        internal static extern int WorkerInitialize(out IntPtr workspace, string name, int options, WorkerCallback callback, IntPtr callbackData);

          [DllImport(WorkerLibrary, EntryPoint = "WorkerInitialize2")]
        internal static extern int WorkerInitialize2(IntPtr workspace, out IntPtr result);

        /// <summary>
        /// Takes a workspace handle as input and returns the smartZone handle that every following
        /// declaration expects as its first argument.
        /// </summary>
        [DllImport(WorkerLibrary, EntryPoint = "WorkerInitializeSmartZone")]
        internal static extern int WorkerInitializeSmartZone(IntPtr workspace, out IntPtr smartZone);

        /// <summary>
        /// The bool return uses default P/Invoke marshalling, a 4-byte Win32 BOOL, so the native
        /// export must return a 32-bit value.
        /// </summary>
        [DllImport(WorkerLibrary, EntryPoint = "WorkerCanDestroy")]
        internal static extern bool WorkerCanDestroy();

           /// <summary>
           /// Pairs with WorkerInitialize, as WorkerDestroySmartZone below pairs with
           /// WorkerInitializeSmartZone. Each handle is released through its own destroy call.
           /// </summary>
           [DllImport(WorkerLibrary, EntryPoint = "WorkerDestroyWorkspace")]
        internal static extern int WorkerDestroyWorkspace(IntPtr workspace);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerDestroySmartZone")]
        internal static extern int WorkerDestroySmartZone(IntPtr smartZone);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetEngineFilesPath", CharSet = CharSet.Unicode)]
        internal static extern int WorkerSetEngineFilesPath(IntPtr smartZone, string path);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetDebug")]
        internal static extern int WorkerGetDebug(IntPtr smartZone, out int value);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetDebug")]
        internal static extern int WorkerSetDebug(IntPtr smartZone, int value);

        /// <summary>
        /// Strings coming back as out IntPtr are not converted by the marshaller. The caller reads
        /// them, for example with Marshal.PtrToStringUni, and CharSet has no effect on these
        /// parameters.
        /// </summary>
        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetDebugLogFile", CharSet = CharSet.Unicode)]
        internal static extern int WorkerGetDebugLogFile(IntPtr smartZone, out IntPtr value); 

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetDebugLogFile", CharSet = CharSet.Unicode)]
        internal static extern int WorkerSetDebugLogFile(IntPtr smartZone, string value);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetErrorLevel")]
        internal static extern int WorkerGetErrorLevel(IntPtr smartZone, out int value);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetErrorLevel")]
        internal static extern int WorkerSetErrorLevel(IntPtr smartZone, int value);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerLogMessage", CharSet = CharSet.Unicode)]
        internal static extern int WorkerLogMessage(IntPtr smartZone, string message, int level);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerReadFromStream", CharSet = CharSet.Unicode)]
        internal static extern int WorkerReadFromStream(IntPtr smartZone, string data);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerWriteToStream", CharSet = CharSet.Unicode)]
        internal static extern int WorkerWriteToStream(IntPtr smartZone, out IntPtr data);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetRunTime")]
        internal static extern int WorkerSetRunTime(IntPtr smartZone, int runTime);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetEvalMode")]
        internal static extern int WorkerGetEvalMode(IntPtr smartZone, out int value);

        /// <summary>
        /// EvaluationMode is passed by value using the underlying integer type of that enum, while
        /// the getter above reports the mode as a plain int.
        /// </summary>
        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetEvalMode")]
        internal static extern int WorkerSetEvalMode(IntPtr smartZone, EvaluationMode mode);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetLicenseEdition")]
        internal static extern int WorkerGetLicenseEdition(IntPtr smartZone, out int value);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetOEMLicenseKey", CharSet = CharSet.Unicode)]
        internal static extern int WorkerSetOEMLicenseKey(IntPtr smartZone, string licenseKey);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetSolutionName", CharSet = CharSet.Unicode)]
        internal static extern int WorkerSetSolutionName(IntPtr smartZone, string solutionName);

        /// <summary>
        /// Takes four separate 32-bit keys. uint and UInt32 name the same type, so all four
        /// arguments marshal identically.
        /// </summary>
        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetSolutionKey")]
        internal static extern int WorkerSetSolutionKey(IntPtr smartZone, uint key1, UInt32 key2, UInt32 key3, UInt32 key4);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerAnalyzeField")]
        internal static extern int WorkerAnalyzeField(IntPtr smartZone, IntPtr image);

        /// <summary>
        /// Takes raw pixel rows instead of an image handle. Stride is the byte distance between row
        /// starts. At 1 bit per pixel a 100-pixel row needs ceil(100/8) = 13 bytes, and a GDI+
        /// Bitmap locked with LockBits pads this to 16, so stride must be the value LockBits
        /// reports, not width/8.
        /// </summary>
        [DllImport(WorkerLibrary, EntryPoint = "WorkerAnalyzeFieldBitmap1bpp")]
        internal static extern int WorkerAnalyzeFieldBitmap1bpp(IntPtr smartZone, int width, int height, int stride, int resolution, IntPtr bits);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerAnalyzeCharacter")]
        internal static extern int WorkerAnalyzeCharacter(IntPtr smartZone, IntPtr image);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerAnalyzeCharacterBitmap1bpp")]
        internal static extern int WorkerAnalyzeCharacterBitmap1bpp(IntPtr smartZone, int width, int height, int stride, int resolution, IntPtr bits);

        /// <summary>
        /// The train functions share one shape: an image handle, an int character code and an int
        /// option. Only the entry point differs between the three.
        /// </summary>
        [DllImport(WorkerLibrary, EntryPoint = "WorkerTrainCharacter")]
        internal static extern int WorkerTrainCharacter(IntPtr smartZone, IntPtr image, int characterCode, int option);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerTrainAccent")]
        internal static extern int WorkerTrainAccent(IntPtr smartZone, IntPtr image, int characterCode, int option);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerTrainCluster")]
        internal static extern int WorkerTrainCluster(IntPtr smartZone, IntPtr image, int characterCode, int option);

        /// <summary>
        /// Unlike the train calls, this returns a result through the out cluster parameter rather
        /// than taking a character code.
        /// </summary>
        [DllImport(WorkerLibrary, EntryPoint = "WorkerClusterCharacter")]
        internal static extern int WorkerClusterCharacter(IntPtr smartZone, IntPtr image, out int cluster);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetArea")]
        internal static extern int WorkerGetArea(IntPtr smartZone, out int left, out int top, out int width, out int height);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetArea")]
        internal static extern int WorkerSetArea(IntPtr smartZone, int left, int top, int width, int height);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetMinimumCharacterConfidence")]
        internal static extern int WorkerGetMinimumCharacterConfidence(IntPtr smartZone, out int confidence);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetMinimumCharacterConfidence")]
        internal static extern int WorkerSetMinimumCharacterConfidence(IntPtr smartZone, int confidence);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetRejectCharacter")]
        internal static extern int WorkerGetRejectCharacter(IntPtr smartZone, out int rejectCharacter);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetRejectCharacter")]
        internal static extern int WorkerSetRejectCharacter(IntPtr smartZone, int rejectCharacter);

        /// <summary>
        /// The out bool is marshalled as a 4-byte BOOL, the same as every other bool parameter in
        /// this class.
        /// </summary>
        [DllImport(WorkerLibrary, EntryPoint = "WorkerCharacterSetIsKnown")]
        internal static extern int WorkerCharacterSetIsKnown(IntPtr smartZone, out bool isKnown);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetCharacterSetType")]
        internal static extern int WorkerGetCharacterSetType(IntPtr smartZone, out int characterSet);

        /// <summary>
        /// The explicit LPWStr attribute matches what CharSet.Unicode already selects for string
        /// parameters, so the string reaches native code as a null-terminated UTF-16 buffer.
        /// </summary>
        [DllImport(WorkerLibrary, EntryPoint = "WorkerCharacterSetIsContained", CharSet = CharSet.Unicode)]
        internal static extern int WorkerCharacterSetIsContained(IntPtr smartZone, [MarshalAs(UnmanagedType.LPWStr)] string characterSet, out bool isContained);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetCharacterSetString", CharSet = CharSet.Unicode)]
        internal static extern int WorkerSetCharacterSetString(IntPtr smartZone, [MarshalAs(UnmanagedType.LPWStr)] string characterSet);

        /// <summary>
        /// Sets the character set from an int code, while WorkerSetCharacterSetString above takes
        /// the set as text.
        /// </summary>
        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetCharacterSetLong")]
        internal static extern int WorkerSetCharacterSetLong(IntPtr smartZone, int characterSet);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetCharacterSetLanguage")]
        internal static extern int WorkerGetCharacterSetLanguage(IntPtr smartZone, out int language);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetCharacterSetLanguage")]
        internal static extern int WorkerSetCharacterSetLanguage(IntPtr smartZone, int language);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetSegmentationSplitOverlappingChars")]
        internal static extern int WorkerGetSegmentationSplitOverlappingChars(IntPtr smartZone, out bool value);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetSegmentationSplitOverlappingChars")]
        internal static extern int WorkerSetSegmentationSplitOverlappingChars(IntPtr smartZone, bool value);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetSegmentationSplitMergedChars")]
        internal static extern int WorkerGetSegmentationSplitMergedChars(IntPtr smartZone, out bool value);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetSegmentationSplitMergedChars")]
        internal static extern int WorkerSetSegmentationSplitMergedChars(IntPtr smartZone, bool value);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetSegmentationDetectSpaces")]
        internal static extern int WorkerGetSegmentationDetectSpaces(IntPtr smartZone, out bool detectSpaces);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetSegmentationDetectSpaces")]
        internal static extern int WorkerSetSegmentationDetectSpaces(IntPtr smartZone, bool detectSpaces);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetSegmentationMultipleTextLines")]
        internal static extern int WorkerGetSegmentationMultipleTextLines(IntPtr smartZone, out bool multipleTextLines);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetSegmentationMultipleTextLines")]
        internal static extern int WorkerSetSegmentationMultipleTextLines(IntPtr smartZone, bool multipleTextLines);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetSegmentationMaximumBlobSize")]
        internal static extern int WorkerGetSegmentationMaximumBlobSize(IntPtr smartZone, out int size);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetSegmentationMaximumBlobSize")]
        internal static extern int WorkerSetSegmentationMaximumBlobSize(IntPtr smartZone, int size);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetSegmentationMinimumTextLineHeight")]
        internal static extern int WorkerGetSegmentationMinimumTextLineHeight(IntPtr smartZone, out int height);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetSegmentationMinimumTextLineHeight")]
        internal static extern int WorkerSetSegmentationMinimumTextLineHeight(IntPtr smartZone, int height);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetSegmentationCharacterBaseline")]
        internal static extern int WorkerGetSegmentationCharacterBaseline(IntPtr smartZone, out int baseline);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetSegmentationCharacterBaseline")]
        internal static extern int WorkerSetSegmentationCharacterBaseline(IntPtr smartZone, int baseline);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetSegmentationCharacterAscenderHeight")]
        internal static extern int WorkerGetSegmentationCharacterAscenderHeight(IntPtr smartZone, out int height);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetSegmentationCharacterAscenderHeight")]
        internal static extern int WorkerSetSegmentationCharacterAscenderHeight(IntPtr smartZone, int height);

        /// <summary>
        /// The area getters return a rectangle as four separate out ints (left, top, width,
        /// height), which the caller assembles itself.
        /// </summary>
        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetTextBlockArea")]
        internal static extern int WorkerGetTextBlockArea(IntPtr smartZone, out int left, out int top, out int width, out int height);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetTextBlockNumberTextLines")]
        internal static extern int WorkerGetTextBlockNumberTextLines(IntPtr smartZone, out int count);

        /// <summary>
        /// The line and character getters that follow take no index; the only index is the one
        /// passed to WorkerSelectTextLine or WorkerSelectCharacter. Results therefore depend on
        /// which select call ran last on the same smartZone.
        /// </summary>
        [DllImport(WorkerLibrary, EntryPoint = "WorkerSelectTextLine")]
        internal static extern int WorkerSelectTextLine(IntPtr smartZone, int index);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetTextLineArea")]
        internal static extern int WorkerGetTextLineArea(IntPtr smartZone, out int left, out int top, out int width, out int height);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetTextLineNumberCharacters")]
        internal static extern int WorkerGetTextLineNumberCharacters(IntPtr smartZone, out int count);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSelectCharacter")]
        internal static extern int WorkerSelectCharacter(IntPtr smartZone, int index);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetCharacterArea")]
        internal static extern int WorkerGetCharacterArea(IntPtr smartZone, out int left, out int top, out int width, out int height);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetCharacterNumberResults")]
        internal static extern int WorkerGetCharacterNumberResults(IntPtr smartZone, out int count);

        /// <summary>
        /// resultIndex chooses among the results counted by WorkerGetCharacterNumberResults for the
        /// currently selected character.
        /// </summary>
        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetCharacterText", CharSet = CharSet.Unicode)]
        internal static extern int WorkerGetCharacterText(IntPtr smartZone, int resultIndex,  out IntPtr text);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetCharacterConfidence", CharSet = CharSet.Unicode)]
        internal static extern int WorkerGetCharacterConfidence(IntPtr smartZone, int resultIndex, out int confidence);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetFieldType")]
        internal static extern int WorkerSetFieldType(IntPtr smartZone, int fieldType);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetFieldType")]
        internal static extern int WorkerGetFieldType(IntPtr smartZone, out int fieldType);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetRegularExpression", CharSet = CharSet.Unicode)]
        internal static extern int WorkerSetRegularExpression(IntPtr smartZone, string expression);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetRegularExpression", CharSet = CharSet.Unicode)]
        internal static extern int WorkerGetRegularExpression(IntPtr smartZone, out IntPtr expression);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerDataValidationListAddEntry", CharSet = CharSet.Unicode)]
        internal static extern int WorkerDataValidationListAddEntry(IntPtr smartZone, string entry);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerDataValidationListRemoveEntry", CharSet = CharSet.Unicode)]
        internal static extern int WorkerDataValidationListRemoveEntry(IntPtr smartZone, string entry);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerDataValidationListClear")]
        internal static extern int WorkerDataValidationListClear(IntPtr smartZone);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerDataValidationListCount")]
        internal static extern int WorkerDataValidationListCount(IntPtr smartZone, out int count);

        /// <summary>
        /// index addresses an entry in the validation list whose size WorkerDataValidationListCount
        /// reports. The entry text comes back as an unconverted pointer.
        /// </summary>
        [DllImport(WorkerLibrary, EntryPoint = "WorkerDataValidationListGetAt", CharSet = CharSet.Unicode)]
        internal static extern int WorkerDataValidationListGetAt(IntPtr smartZone, int index,out IntPtr entry);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetTextBlockFieldType")]
        internal static extern int WorkerGetTextBlockFieldType(IntPtr smartZone, out int fieldType);

        /// <summary>
        /// Unlike WorkerSetRegularExpression, these field variants key the expression by an int
        /// field type, so each field type can hold its own expression.
        /// </summary>
        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetFieldRegularExpression", CharSet = CharSet.Unicode)]
        internal static extern int WorkerSetFieldRegularExpression(IntPtr smartZone, int fieldType, string expression);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetFieldRegularExpression", CharSet = CharSet.Unicode)]
        internal static extern int WorkerGetFieldRegularExpression(IntPtr smartZone, int fieldType, out IntPtr expression);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerClearFieldRegularExpression")]
        internal static extern int WorkerClearFieldRegularExpression(IntPtr smartZone, int fieldType);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerSetRegularExpressionCaseInSensitivity")]
        internal static extern int WorkerSetRegularExpressionCaseInSensitivity(IntPtr smartZone, bool caseInsensitive);

        [DllImport(WorkerLibrary, EntryPoint = "WorkerGetRegularExpressionCaseInSensitivity")]
        internal static extern int WorkerGetRegularExpressionCaseInSensitivity(IntPtr smartZone, out bool caseInsensitive);

        /// <summary>
        /// Callers are expected to pair each successful call with one Release; only the first
        /// successful call actually loads anything. Example: a first call moves the count from 0 to
        /// 1 and loads. A second call moves it from 1 to 2 and returns without touching the loader.
        /// </summary>
        internal static void Initialize()
        {
            // Locking the Type object serializes Initialize and Release across all threads, so two
            // first calls cannot both create a loader.
            lock(typeof(WorkerNative))
            {
                // The count is raised before loading is attempted, so both catch blocks must lower
                // it again to undo this step.
                int count = System.Threading.Interlocked.Increment(ref referenceCount);

                try 
                {
                    if (isLoaded == false)
                    {
                        // A new loader replaces any earlier instance, which can still be
                        // referenced after a Release that reached zero.
                        workerLoader = new WorkerLoader();

                        workerLoader.WorkerLoaderInitialize(GetWorkerName(), ResourceStrings.GetString(5503), GetPlatformName());
                        // Set only after WorkerLoaderInitialize returns, so a throwing
                        // initialization leaves isLoaded false and the next Initialize tries
                        // again.
                        isLoaded = true;
                    }
                }
                catch(WorkerLoaderException e)
                {
                    // Undoes the increment from the start of this call before deciding which
                    // exception to raise.
                    System.Threading.Interlocked.Decrement(ref referenceCount);

                    // When a file exists at the loader's extraction path, the loader's own
                    // exception is replaced by an InternalException whose message comes from the
                    // resource table. Otherwise the original WorkerLoaderException is thrown.
                    if (System.IO.File.Exists(workerLoader.GetExtractionNameAndPath()))
                        throw new InternalException(ResourceStrings.GetString(5580));
                    
                    throw e;
                }
                catch(Exception e)
                {
                    // Any other exception likewise restores the count before it is thrown again.
                    int remaining = System.Threading.Interlocked.Decrement(ref referenceCount);

                    throw e;
                }
            }
        }

        /// <summary>
        /// Does nothing unless isLoaded is true, so a Release with nothing loaded leaves the count
        /// unchanged. Example: after two Initialize calls, a first Release moves the count from 2
        /// to 1 and keeps the loader. The next Release moves it from 1 to 0 and terminates the
        /// loader.
        /// </summary>
        internal static void Release()
        {
            lock(typeof(WorkerNative))
            {
                if (isLoaded == true)
                {
                    if (System.Threading.Interlocked.Decrement(ref referenceCount) == 0)
                    {
                        // The result of WorkerLoaderTerminate is stored in a local, and isLoaded
                        // is cleared whatever it returns, so a later Initialize creates and
                        // initializes a fresh loader.
                        bool terminated = workerLoader.WorkerLoaderTerminate();
                        isLoaded = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reads isLoaded without taking the type lock, so the answer reflects the flag at that
        /// moment and may change while an Initialize or Release runs on another thread.
        /// </summary>
        internal static bool IsInitialized()
        {
            return (isLoaded);
        }
    }

#endregion
}

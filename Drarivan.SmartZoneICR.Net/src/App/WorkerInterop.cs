/*
 * Declares the native entry points of a recognition worker library and keeps a process-wide
 * reference count around one WorkerLoader instance. Callers call EnsureLoaderInitialized before
 * using the imports and pair each such call with ReleaseLoader. The first call creates and
 * initializes the loader, and the release that brings the count back to zero terminates it. The
 * counter, the loader reference and the registered flag are static fields shared by every caller,
 * and both methods change them under a lock on the class's Type object. Each native function
 * returns an int result code and hands values back through out parameters; most take the worker
 * handle first.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Drarivan.Loader.Net;
using Drarivan.SmartZoneICRSdk;
using System.Windows.Forms;

namespace App
{
    namespace Recognition
    {
        /// <summary>  
        /// Native entry points of the recognition worker library and the shared loader that provides it.
        /// </summary>
        /// <remarks>
        /// The loader is registered once per process and released when the last user unregisters.
        /// </remarks>
        internal class WorkerInterop
        {
            #region Import from service

            #region Instantiation

            /// <summary>
            /// The Unicode CharSet sends executionPath as UTF-16. The new worker handle comes back
            /// through worker. The delegate is handed to native code, so the caller must keep that
            /// delegate instance referenced for as long as native code may call it, or the garbage
            /// collector can collect it. DebuggerStepThrough and DebuggerNonUserCode make the
            /// debugger step over this and every other declaration here.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerInitialize(out IntPtr worker, string executionPath, int tried, WorkerCallback canDestroyCallback, IntPtr userData);

            /// <summary>
            /// Takes an existing worker handle and returns a second native handle through
            /// workspace; the managed side treats it as an opaque pointer.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerInitialize2(IntPtr worker, out IntPtr workspace);

            /// <summary>
            /// Like WorkerInitialize2, this reads the worker handle and writes a separate handle
            /// into smartZone; nothing here checks it for IntPtr.Zero.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerInitializeSmartZone(IntPtr worker, out IntPtr smartZone);

            /// <summary>
            /// Takes no handle at all, so its answer cannot depend on a particular worker passed
            /// from managed code. The bool result uses default P/Invoke marshalling as a 4-byte
            /// value, where zero means false.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static bool WorkerCanDestroy();

            /// <summary>
            /// Receives the worker handle, not the workspace handle that WorkerInitialize2
            /// produced.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerDestroyWorkspace(IntPtr worker);
            
            /// <summary>
            /// The parameter is named workspace here, although WorkerInitializeSmartZone returned
            /// its handle under the name smartZone; the caller decides which handle to pass.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerDestroySmartZone(IntPtr workspace);

            #endregion

            #region Debugging and Logging

            /// <summary>
            /// The debug mask comes back as a plain int with no managed enum attached, so callers
            /// test its bits themselves.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetDebug(IntPtr worker, out int mask);

            /// <summary>
            /// The mask is passed by value exactly as given; no range or bit check happens on the
            /// managed side.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetDebug(IntPtr worker, int mask);

            /// <summary>
            /// The file name comes back as a raw pointer to native memory, not as a string, so the
            /// caller converts it. The Unicode CharSet only affects string parameters and changes
            /// nothing for this IntPtr.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerGetDebugLogFile(IntPtr worker, out IntPtr file);

            /// <summary>
            /// The file name is marshalled as a UTF-16 string for the duration of the call only.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerSetDebugLogFile(IntPtr worker, string file);

            /// <summary>
            /// Returns the current error level through an out int; the meaning of each value is not
            /// defined on this side.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetErrorLevel(IntPtr worker, out int level);

            /// <summary>
            /// The level goes over unchecked as an int.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetErrorLevel(IntPtr worker, int level);

            /// <summary>
            /// Both the message text and its level are passed by value; the string is marshalled as
            /// UTF-16 because of the CharSet setting.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerLogMessage(IntPtr worker, string message, int level);

            // Data Transfer

            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerReadFromStream(IntPtr worker, string file);

            /// <summary>
            /// Unlike WorkerReadFromStream, which takes a string, the writer returns its file
            /// argument as an IntPtr that the caller must convert.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerWriteToStream(IntPtr worker, out IntPtr file);

            /// <summary>
            /// The run time is given in milliseconds as an int, so the largest value that fits is
            /// Int32.MaxValue, about 24.8 days.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetRunTime(IntPtr worker, int milliseconds);

            #endregion

            #region Licensing

            /// <summary>
            /// The getter returns a raw int while the setter below takes EvaluationMode. A caller
            /// therefore casts this int to that enum itself.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetEvalMode(IntPtr worker, out int mode);

            /// <summary>
            /// The EvaluationMode enum crosses the boundary as its underlying integer type.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetEvalMode(IntPtr worker, EvaluationMode em);

            /// <summary>
            /// The edition is returned as a bare int with no enum mapping here.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetLicenseEdition(IntPtr worker, out int edition);

            /// <summary>
            /// The key string is marshalled as UTF-16 and is not stored on the managed side.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerSetOEMLicenseKey(IntPtr worker, string key);

            /// <summary>
            /// The solution name is passed as UTF-16 text, the same way as the key above.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerSetSolutionName(IntPtr worker, string name);

            /// <summary>
            /// The four unsigned 32-bit parts are passed by value in the order A, B, C, D, so
            /// swapping arguments changes the key the native side sees.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetSolutionKey(IntPtr worker, uint keyA, uint keyB, uint keyC, uint keyD);

            #endregion

            #region Recognition

            // field recognition
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerAnalyzeField(IntPtr worker, IntPtr image);

            /// <summary>
            /// The bitmap pointer is handed over raw, so the buffer must stay valid and unmoved in
            /// memory until the call returns. If scanLineLength is the byte length of one row, a
            /// 100-pixel-wide row at one bit per pixel needs at least ceil(100 / 8) = 13 bytes, and
            /// the buffer then needs scanLineLength times sizeY bytes.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerAnalyzeFieldBitmap1bpp(IntPtr worker, int scanLineLength, int sizeX, int sizeY
                                    , int xDPI, IntPtr bitmap1bpp);
            // character recognition
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerAnalyzeCharacter(IntPtr worker, IntPtr image);

            /// <summary>
            /// This takes the same parameter layout as WorkerAnalyzeFieldBitmap1bpp, so the same
            /// buffer-lifetime and row-length rules apply to a single character image.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerAnalyzeCharacterBitmap1bpp(IntPtr worker, int scanLineLength, int sizeX, int sizeY
                                    , int xDPI, IntPtr bitmap1bpp);

            // training & cluster & area
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerTrainCharacter(IntPtr worker, IntPtr image
                                    , int xPos, int yPos);
            /// <summary>
            /// Takes an image pointer plus an xPos and yPos position, with the same shape as
            /// WorkerTrainCharacter above it.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerTrainAccent(IntPtr worker, IntPtr image
                                    , int xPos, int yPos);
            /// <summary>
            /// The signature matches the two training calls above; only the native entry point
            /// differs.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerTrainCluster(IntPtr worker, IntPtr image
                                    , int xPos, int yPos);
            /// <summary>
            /// The result comes back as an int through character. A caller that needs text converts
            /// that code to a char or string itself.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerClusterCharacter(IntPtr worker, IntPtr image
                                    , out int character);

            /// <summary>
            /// Returns the rectangle as four separate out ints in the order left, top, width and
            /// height.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetArea(IntPtr worker,
                out int left, out int top, out int width, out int height);

            /// <summary>
            /// The setter uses the same order as the getter: left, top, width, height. A rectangle
            /// at (10, 20) sized 300 by 40 is passed as 10, 20, 300, 40.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetArea(IntPtr worker, int left, int top, int width, int height);

            /// <summary>
            /// Reads the threshold as a plain int; the allowed range is not stated on the managed
            /// side.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetMinimumCharacterConfidence(IntPtr worker, out int threshold);

            /// <summary>
            /// The threshold is sent unchecked, so any range limit is up to the native library.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetMinimumCharacterConfidence(IntPtr worker, int threshold);

            /// <summary>
            /// The reject character is exchanged as an int code, not as a char.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetRejectCharacter(IntPtr worker, out int character);

            /// <summary>
            /// Mirrors the getter and takes the character as an int code.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetRejectCharacter(IntPtr worker, int character);

            // character set
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerCharacterSetIsKnown(IntPtr worker, out bool known);

            /// <summary>
            /// Returns the character set as an int identifier; WorkerSetCharacterSetLong below
            /// takes the same kind of value.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetCharacterSetType(IntPtr worker, out int characterSet);

            /// <summary>
            /// The contents string is sent as a UTF-16 pointer. The out bool has no MarshalAs
            /// attribute, so it uses the default 4-byte representation, like the known flag of
            /// WorkerCharacterSetIsKnown.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerCharacterSetIsContained(IntPtr worker,
                [MarshalAs(UnmanagedType.LPWStr)] string contents, out bool isContained);

            /// <summary>
            /// Sets the character set from text; WorkerSetCharacterSetLong sets it from a numeric
            /// identifier instead.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerSetCharacterSetString(IntPtr worker,
                [MarshalAs(UnmanagedType.LPWStr)] string contents);

            /// <summary>
            /// Takes the same int identifier that WorkerGetCharacterSetType returns.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetCharacterSetLong(IntPtr worker, int characterSet);

            /// <summary>
            /// The language comes back as an int identifier.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetCharacterSetLanguage(IntPtr worker, out int characterSetLanguage);

            /// <summary>
            /// The language identifier is passed unchecked.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetCharacterSetLanguage(IntPtr worker, int characterSetLanguage);

            // segmentation functions
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetSegmentationSplitOverlappingChars(IntPtr worker,
                [MarshalAs(UnmanagedType.Bool)] out bool split);

            /// <summary>
            /// UnmanagedType.Bool sends a 4-byte value in which zero means false. That is also the
            /// default for bool in P/Invoke, so these flags and the unattributed bool parameters
            /// elsewhere marshal the same way.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetSegmentationSplitOverlappingChars(IntPtr worker,
                [MarshalAs(UnmanagedType.Bool)] bool split);

            /// <summary>
            /// Same 4-byte boolean convention as the overlapping-characters getter.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetSegmentationSplitMergedChars(IntPtr worker,
                [MarshalAs(UnmanagedType.Bool)] out bool split);

            /// <summary>
            /// The setter takes the flag by value in the same 4-byte form.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetSegmentationSplitMergedChars(IntPtr worker,
                [MarshalAs(UnmanagedType.Bool)] bool split);

            /// <summary>
            /// Reads the space-detection flag as a 4-byte boolean.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetSegmentationDetectSpaces(IntPtr worker,
                [MarshalAs(UnmanagedType.Bool)] out bool detect);

            /// <summary>
            /// Sets the space-detection flag with the same boolean layout.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetSegmentationDetectSpaces(IntPtr worker,
                [MarshalAs(UnmanagedType.Bool)] bool detect);

            /// <summary>
            /// Reads the multiple-lines flag through an explicitly marshalled out bool.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetSegmentationMultipleTextLines(IntPtr worker,
                [MarshalAs(UnmanagedType.Bool)] out bool multiple);

            /// <summary>
            /// Sets the multiple-lines flag as a 4-byte boolean.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetSegmentationMultipleTextLines(IntPtr worker,
                [MarshalAs(UnmanagedType.Bool)] bool multiple);

            /// <summary>
            /// The maximum blob size is an int with no unit given on this side.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetSegmentationMaximumBlobSize(IntPtr worker, out int maximumBlobSize);

            /// <summary>
            /// The size is passed without validation.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetSegmentationMaximumBlobSize(IntPtr worker, int maximumBlobSize);

            /// <summary>
            /// Returns the minimum text line height as an int.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetSegmentationMinimumTextLineHeight(IntPtr worker, out int height);

            /// <summary>
            /// The height goes over unchecked.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetSegmentationMinimumTextLineHeight(IntPtr worker, int height);

            /// <summary>
            /// The baseline is exchanged as an int offset, so negative values are representable.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetSegmentationCharacterBaseline(IntPtr worker, out int offset);

            /// <summary>
            /// The offset is sent as given, sign included.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetSegmentationCharacterBaseline(IntPtr worker, int offset);

            /// <summary>
            /// Returns the ascender height as an int.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetSegmentationCharacterAscenderHeight(IntPtr worker, out int height);

            /// <summary>
            /// Sends the height unchecked.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetSegmentationCharacterAscenderHeight(IntPtr worker, int height);

            // text block access
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetTextBlockArea(IntPtr worker,
                out int left, out int top, out int width, out int height);

            /// <summary>
            /// Returns a line count through number. WorkerSelectTextLine takes an index, and the
            /// line-level getters below take none.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetTextBlockNumberTextLines(IntPtr worker, out int number);

            /// <summary>
            /// Takes only the worker and an index and returns just a result code. The line-level
            /// getters that follow have no index parameter, so the selection made here is what they
            /// act on through the worker.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSelectTextLine(IntPtr worker, int index);

            /// <summary>
            /// Has no index parameter and relies on the line chosen by WorkerSelectTextLine.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetTextLineArea(IntPtr worker,
                out int left, out int top, out int width, out int height);

            /// <summary>
            /// The character count likewise applies to the currently selected line.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetTextLineNumberCharacters(IntPtr worker, out int number);

            /// <summary>
            /// Sets the character that the character-level getters below refer to; they take no
            /// character index of their own.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSelectCharacter(IntPtr worker, int index);

            /// <summary>
            /// Returns the selected character's rectangle as left, top, width and height.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetCharacterArea(IntPtr worker,
                out int left, out int top, out int width, out int height);

            /// <summary>
            /// The count returned here bounds the index that WorkerGetCharacterText and
            /// WorkerGetCharacterConfidence accept for the selected character.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetCharacterNumberResults(IntPtr worker, out int number);

            /// <summary>
            /// The index picks one result of the selected character. The text comes back as a raw
            /// pointer that the caller converts.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerGetCharacterText(IntPtr worker, int index,
                out IntPtr character);

            /// <summary>
            /// There is no string parameter here, so the Unicode CharSet has no effect; the
            /// confidence is a plain int.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerGetCharacterConfidence(IntPtr worker, int index,
                out int confidence);

            /// <summary>
            /// The field type is sent as an int identifier.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetFieldType(IntPtr worker, int field);

            /// <summary>
            /// Returns the same kind of int that WorkerSetFieldType takes.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetFieldType(IntPtr worker, out int field);

            /// <summary>
            /// The expression is marshalled as a UTF-16 pointer for the duration of the call.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerSetRegularExpression(IntPtr worker,
                [MarshalAs(UnmanagedType.LPWStr)] string expression);

            /// <summary>
            /// Returns the expression as native memory through an IntPtr rather than as a string.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerGetRegularExpression(IntPtr worker,
                out IntPtr expression);

            /// <summary>
            /// Each entry is passed as a UTF-16 string; duplicate handling is up to the native
            /// list.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerDataValidationListAddEntry(IntPtr worker,
                [MarshalAs(UnmanagedType.LPWStr)] string entry);

            /// <summary>
            /// Removes by string value, not by index.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerDataValidationListRemoveEntry(IntPtr worker,
                [MarshalAs(UnmanagedType.LPWStr)] string entry);

            /// <summary>
            /// Clears the whole list with just the worker handle.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerDataValidationListClear(IntPtr worker);

            /// <summary>
            /// The count from here bounds the index passed to WorkerDataValidationListGetAt.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerDataValidationListCount(IntPtr worker,
                out int count);

            /// <summary>
            /// The entry at index comes back as a pointer that the caller converts to text.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerDataValidationListGetAt(IntPtr worker,
                int index, out IntPtr entry);

            /// <summary>
            /// Returns the field type as an int, the same kind that WorkerSetFieldType accepts.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetTextBlockFieldType(IntPtr worker,
                out int field);

            /// <summary>
            /// Keys the expression by an int field identifier. Each field can therefore hold its
            /// own expression, apart from the one set through WorkerSetRegularExpression.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerSetFieldRegularExpression(IntPtr worker, int field,
                [MarshalAs(UnmanagedType.LPWStr)] string expression);

            /// <summary>
            /// Reads the expression stored for the given field as a native pointer.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm",
                CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
            internal extern static int WorkerGetFieldRegularExpression(IntPtr worker, int field,
                out IntPtr expression);

            /// <summary>
            /// Removes the expression for one field only, identified by the int.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerClearFieldRegularExpression(IntPtr worker, int field);

            /// <summary>
            /// The bool has no MarshalAs attribute and crosses as a 4-byte value.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerSetRegularExpressionCaseInSensitivity(IntPtr worker, bool caseInSensitive);

            /// <summary>
            /// Reads the same flag back through a default-marshalled out bool.
            /// </summary>
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            [DllImport(@"Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm")]
            internal extern static int WorkerGetRegularExpressionCaseInSensitivity(IntPtr worker, out bool caseInSensitive);
            #endregion

            #endregion

            #region Private cache methods and variables


            /// <summary>
            /// Native code calls back through this delegate with the worker handle. Its bool return
            /// travels as a 4-byte value in which zero means false.
            /// </summary>
            internal delegate bool WorkerCallback(IntPtr worker);

            // the global instance counter
            static private int sm_IntanceCounter = 0;

            // the global pointer to the loader
            static private WorkerLoader sm_WorkerLoader;

            // indicates whether the loader is registered or not
            static private bool sm_LoaderRegistered = false;

            // GUID to register the helper
            private const string sm_HelperRegGuid = "{22369443-24BA-43D0-983B-2523FBBE52A8}";

            /// <summary>
            /// Return the name of the helper id we want to load
            /// </summary>
            /// 
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            private static string GetHelperName()
            {
                // Returns a fixed identifier that EnsureLoaderInitialized passes as the first
                // argument to WorkerLoaderInitialize.
                return ("CommonDotNet.5.0.0.38");
            }

            /// <summary>
            /// Get the CLR version, this loader uses to load the DLL
            /// </summary>
            /// 
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            private static string GetCLRVersion()
            {
                // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so the choice
                // follows the process, not the OS. A 32-bit process on a 64-bit system takes the
                // second branch.
                if (IntPtr.Size == 8)
                    return @"v4.0.30319_5.0.3705_AMD64"; // this is the CLR version in the AMD 64 bit
                else
                    return @"v4.0.30319_5.0.3705_x86";   // this is the CLR version in the x86 bit
            }


            /// <summary>
            /// Initialize the loader and register the helper with this class, its thread-save
            /// </summary>
            /// 
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            static internal void EnsureLoaderInitialized()
            {
				// lock the class first
				lock (typeof(WorkerInterop))
				{
					// increment static class counter
					// if we had an exception, then we compensate this in the exception handler
					int counter = Interlocked.Increment(ref sm_IntanceCounter);

					// The counter was incremented before this try, so every failure path below
					// decrements it once. If the loader throws a WorkerLoaderException, the code
					// checks whether the loader's extraction path exists as a file. When it does,
					// an InternalException is raised instead; otherwise the original exception is
					// thrown again. The increment happens on every call, even when the loader is
					// already registered. For example, three calls leave the counter at 3 while
					// only the first creates a loader.
					try
					{
						// the loader is not registered yet
						if (!sm_LoaderRegistered)
						{
							// A new loader is created only while the flag is false, that is, on
							// the first call or after the last release has terminated the previous
							// one.
							sm_WorkerLoader = new WorkerLoader();
							// Arguments are, in order: the helper name, the fixed GUID constant
							// and the bitness-dependent string from GetCLRVersion.
							bool success = sm_WorkerLoader.WorkerLoaderInitialize(GetHelperName(), sm_HelperRegGuid, GetCLRVersion());

							// The flag is set only after initialization returns without throwing.
							// A throw leaves it false, so the next call builds a fresh loader.
							sm_LoaderRegistered = true;
						}
					}
					catch (WorkerLoaderException exception)
					{
						// decrement instance as we had an exception
						counter = Interlocked.Decrement(ref sm_IntanceCounter);

						// check if the DLL is already present
						if (File.Exists(sm_WorkerLoader.GetExtractionNameAndPath()))
							throw new InternalException("Cannot register SmartZone Worker DLL");
						else
							throw exception;
					}
					catch (Exception exception)
					{
						// decrement instance as we had an exception
						counter = Interlocked.Decrement(ref sm_IntanceCounter);

						// An exception thrown from the WorkerLoaderException clause above does not
						// reach this clause, because sibling catch clauses only see exceptions
						// from the try block. Each failure therefore decrements the counter
						// exactly once.
						throw exception;
					}
				}
            }

            /// <summary>
            /// Terminate the loader and unregister the helper from this class, also thread save
            /// </summary>
            /// 
            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
            static internal void ReleaseLoader()
            {
				// Locks the same Type object as EnsureLoaderInitialized, so creating and
				// terminating the loader never interleave. When the flag is false, nothing is
				// decremented.
				lock (typeof(WorkerInterop))
				{
					// the loader is already registered
					if (sm_LoaderRegistered)
					{
						// decrement instance counter, if this was the last object
						// delete the loader
						if (Interlocked.Decrement(ref sm_IntanceCounter) == 0)
						{
							// Runs only when the decrement reaches zero. For example, after three
							// initializations the third release takes the counter from 1 to 0 and
							// terminates the loader.
							bool terminated = sm_WorkerLoader.WorkerLoaderTerminate();
							// Clearing the flag makes the next EnsureLoaderInitialized create and
							// initialize a new WorkerLoader.
							sm_LoaderRegistered = false;
						}
					}
				}
            }

            [DebuggerStepThrough]
            [DebuggerNonUserCode()]
			static internal bool IsLoaderInitialized()
			{
				// Reads the flag without taking the lock, so the value may change right after it
				// is returned by a concurrent initialize or release.
				return sm_LoaderRegistered;
			}



            #endregion

        }//class WorkerInterop
    }//namespace Recognition
}//namespace App

// Stand-in for the FormFix wrapper's own types that Drarivan.FormFix5.Net uses and the tree lacks (error info and
// numbers, enums, FormImage, FormModel, their collections, event args). Compiled into
// Drarivan.FormFix5.Net itself, since the wrapper reaches their internal handles. Written from the
// callers and from the native entry points declared in Drarivan.FormFix5.Net's WorkerImports; the engine behind
// them (the native worker) is, off Windows, the stand-in of stubs/DrarivanWorkers.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Drarivan.FormFixSdk
{
    #region Errors

    /// <summary>Error record the native worker fills on a failed call.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal class ErrorInfo
    {
        public Int32 Number;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string Message;
    }

    internal enum ErrorCode
    {
        Ok = 0
    }

    public enum ErrorNumber
    {
        NoError = 0,
        NullArgument,
        ParmRange,
        NullImage,
        BadEnumeration,
        OutOfMemory,
        NotInitialized,
        ComponentInitialization,
        CallbackUnknown,
        EventHandler
    }

    [Browsable(true)]
    public enum ErrorLevel
    {
        Production = 0,
        Development = 1,
        Detailed = 2
    }

    public enum EvaluationMode
    {
        Normal = 0,
        Timeout = 1
    }

    #endregion

    #region Enums

    public enum DropOutMethod
    {
        DropOut = 0,
        Clip = 1,
        ClipWithoutRescaling = 2,
        // Drop the template content out of the field (reconstructing what it crossed).
        ExcludeSelectedAreas = DropOut,
        // Keep only the field's own area for recognition.
        IncludeSelectedAreas = Clip
    }

    public enum IdentificationState
    {
        Identified = 0,
        Complete = 1,
        NotIdentified = 2
    }

    public enum IdentificationOrientation
    {
        NoRotation = 0,
        Rotate90 = 90,
        Rotate180 = 180,
        Rotate270 = 270
    }

    public enum RegistrationState
    {
        Complete = 0,
        Successful = 1,
        Failed = 2
    }

    public enum FieldType
    {
        None = 0,
        OCR = 1,
        ICR = 2
    }

    public enum MarkState
    {
        Unmarked = 0,
        Marked = 1,
        Unknown = 2
    }

    public enum RecognitionEngine
    {
        SingleThreshold = 0,
        DualThresholdLegacy = 1
    }

    public enum OmrOrientation
    {
        HorizontalSegments = 0,
        VerticalSegments = 1
    }

    public enum OmrMultiSegmentReadDirection
    {
        Normal = 0,
        Reversed = 1
    }

    public enum OmrMarkScheme
    {
        SingleMark = 0,
        MultiMark = 1
    }

    public enum OmrBubbleShape
    {
        Circle = 0,
        Rectangle = 1,
        OpenRectangle = 2
    }

    public enum OmrAnalysisComparisonMethod
    {
        None = 0,
        CompareClipToFormModel = 1,
        CompareFullImageToFormModel = 2
    }

    public enum SingleBubbleAreaAdjustmentMethod
    {
        UseAreaWithoutAdjustment = 0,
        AdjustAreaToMatchBubble = 1
    }

    #endregion

    #region Events

    public class ReadChecksumEventArgs : EventArgs
    {
        public int Checksum { get; set; }
    }

    public delegate void ReadChecksumEventHandler(object sender, ReadChecksumEventArgs e);

    public class DataItemEventArgs : EventArgs
    {
        public string Type { get; set; }
        public string Content { get; set; }
    }

    public delegate void DataItemEventHandler(object sender, DataItemEventArgs e);

    #endregion

    #region Identification matches

    public class IdentificationMatch
    {
        public int FormModelIndex { get; set; }
        public IdentificationOrientation Orientation { get; set; }
    }

    public class IdentificationMatchCollection : CollectionBase
    {
        public IdentificationMatch this[int index]
        {
            get { return (IdentificationMatch)List[index]; }
        }

        internal int Add(IdentificationMatch value)
        {
            return List.Add(value);
        }
    }

    #endregion

    #region Worker calls

    /// <summary>A call of the worker on one object's handle; a failed call throws the error it reports.</summary>
    internal static class WorkerCall
    {
        internal delegate Int32 Getter<T>(SatelliteHandle pObject, out T value, ErrorInfo errorInfo);
        internal delegate Int32 Setter<T>(SatelliteHandle pObject, T value, ErrorInfo errorInfo);

        internal static T Get<T>(SatelliteHandle pObject, Getter<T> getter)
        {
            T value;
            ErrorInfo errorInfo = new ErrorInfo();
            if (getter(pObject, out value, errorInfo) != 0)
                FormFixException.ThrowErrorInfo(errorInfo);
            return value;
        }

        internal static void Set<T>(SatelliteHandle pObject, Setter<T> setter, T value)
        {
            ErrorInfo errorInfo = new ErrorInfo();
            if (setter(pObject, value, errorInfo) != 0)
                FormFixException.ThrowErrorInfo(errorInfo);
        }
    }

    #endregion

    #region FormImage

    /// <summary>
    /// An image held by the FormFix worker. Pixel data lives on the native side; this object only
    /// holds the worker's handle.
    /// </summary>
    public class FormImage : IDisposable
    {
        internal SatelliteHandle pObject = null;

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public FormImage(FormFix workspace)
        {
            if (workspace == null)
                throw new ArgumentNullException("workspace");
            ErrorInfo errorInfo = new ErrorInfo();
            if (WorkerImports.WorkerFormImage_Constructor(workspace.Worker, out pObject, errorInfo) != 0)
                FormFixException.ThrowErrorInfo(errorInfo);
        }

        /// <summary>Creates a FormImage holding a copy of a 1-bpp bitmap.</summary>
        public static FormImage FromBitmap(Bitmap bitmap, FormFix workspace)
        {
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");
            if (bitmap.PixelFormat != PixelFormat.Format1bppIndexed)
                throw new ArgumentException("Only 1 bit per pixel (bitonal) images are supported.", "bitmap");

            FormImage image = new FormImage(workspace);
            int zeroIsBlack = bitmap.Palette.Entries[0].R == 0 ? 1 : 0;
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
            try
            {
                ErrorInfo errorInfo = new ErrorInfo();
                if (WorkerImports.WorkerFormImage_FromBitmap(image.pObject, data.Width, data.Height, bitmap.HorizontalResolution,
                        bitmap.VerticalResolution, data.Stride, data.Scan0, zeroIsBlack, errorInfo) != 0)
                    FormFixException.ThrowErrorInfo(errorInfo);
            }
            catch
            {
                image.Dispose();
                throw;
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return image;
        }

        public bool IsImagePresent
        {
            get { return WorkerCall.Get<int>(pObject, WorkerImports.WorkerFormImage_GetIsImagePresent) != 0; }
        }

        public int Width
        {
            get { return WorkerCall.Get<int>(pObject, WorkerImports.WorkerFormImage_GetWidth); }
        }

        public int Height
        {
            get { return WorkerCall.Get<int>(pObject, WorkerImports.WorkerFormImage_GetHeight); }
        }

        public float HorizontalResolution
        {
            get { return WorkerCall.Get<float>(pObject, WorkerImports.WorkerFormImage_GetHorizontalResolution); }
            set { WorkerCall.Set(pObject, WorkerImports.WorkerFormImage_SetHorizontalResolution, value); }
        }

        public float VerticalResolution
        {
            get { return WorkerCall.Get<float>(pObject, WorkerImports.WorkerFormImage_GetVerticalResolution); }
            set { WorkerCall.Set(pObject, WorkerImports.WorkerFormImage_SetVerticalResolution, value); }
        }

        public GraphicsUnit ResolutionUnit
        {
            get { return WorkerCall.Get<GraphicsUnit>(pObject, WorkerImports.WorkerFormImage_GetResolutionUnit); }
            set { WorkerCall.Set(pObject, WorkerImports.WorkerFormImage_SetResolutionUnit, value); }
        }

        /// <summary>Exports the image as an HBITMAP; release gives up the image held by the worker.</summary>
        public IntPtr ToHbitmap(bool release)
        {
            IntPtr hbitmap;
            ErrorInfo errorInfo = new ErrorInfo();
            if (WorkerImports.WorkerFormImage_ToHbitmap(pObject, out hbitmap, release ? 1 : 0, errorInfo) != 0)
                FormFixException.ThrowErrorInfo(errorInfo);
            return hbitmap;
        }

        public Bitmap ToBitmap()
        {
            return ToBitmap(false);
        }

        public Bitmap ToBitmap(bool release)
        {
            IntPtr hbitmap = ToHbitmap(release);
            try
            {
                Bitmap bitmap = Image.FromHbitmap(hbitmap);
                bitmap.SetResolution(HorizontalResolution, VerticalResolution);
                return bitmap;
            }
            finally
            {
                DeleteObject(hbitmap);
            }
        }

        public void Dispose()
        {
            if (pObject != null)
            {
                pObject.Dispose();
                pObject = null;
            }
            GC.SuppressFinalize(this);
        }
    }

    #endregion

    #region FormModel

    /// <summary>A model (template) image the worker identifies and registers against.</summary>
    public class FormModel : IDisposable
    {
        internal SatelliteHandle pObject = null;

        public FormModel(FormFix workspace)
        {
            if (workspace == null)
                throw new ArgumentNullException("workspace");
            ErrorInfo errorInfo = new ErrorInfo();
            if (WorkerImports.WorkerFormModel_Constructor(workspace.Worker, out pObject, errorInfo) != 0)
                FormFixException.ThrowErrorInfo(errorInfo);
        }

        public void SetToCopyOfImage(FormImage image)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            WorkerCall.Set(pObject, WorkerImports.WorkerFormModel_SetToCopyOfImage, image.pObject);
        }

        public void ConstructTestDataItems(int uniqueIdentifier)
        {
            WorkerCall.Set(pObject, WorkerImports.WorkerFormModel_ConstructTestDataItems, uniqueIdentifier);
        }

        public void VerifyTestDataItems(int uniqueIdentifier)
        {
            WorkerCall.Set(pObject, WorkerImports.WorkerFormModel_VerifyTestDataItems, uniqueIdentifier);
        }

        public int Width
        {
            get { return WorkerCall.Get<int>(pObject, WorkerImports.WorkerFormModel_GetWidth); }
        }

        public int Height
        {
            get { return WorkerCall.Get<int>(pObject, WorkerImports.WorkerFormModel_GetHeight); }
        }

        public float HorizontalResolution
        {
            get { return WorkerCall.Get<float>(pObject, WorkerImports.WorkerFormModel_GetHorizontalResolution); }
        }

        public float VerticalResolution
        {
            get { return WorkerCall.Get<float>(pObject, WorkerImports.WorkerFormModel_GetVerticalResolution); }
        }

        public GraphicsUnit ResolutionUnit
        {
            get { return WorkerCall.Get<GraphicsUnit>(pObject, WorkerImports.WorkerFormModel_GetResolutionUnit); }
        }

        public void Dispose()
        {
            if (pObject != null)
            {
                pObject.Dispose();
                pObject = null;
            }
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>The models of an IdentificationProcessor; any change is noted for the next Identify.</summary>
    public class FormModelCollection : CollectionBase
    {
        internal bool FormModelsChanged { get; set; }

        public FormModel this[int index]
        {
            get { return (FormModel)List[index]; }
        }

        public int Add(FormModel value)
        {
            return List.Add(value);
        }

        protected override void OnValidate(object value)
        {
            if (!(value is FormModel))
                throw new ArgumentException("Only FormModel objects can be added.", "value");
        }

        protected override void OnInsertComplete(int index, object value) { FormModelsChanged = true; }
        protected override void OnRemoveComplete(int index, object value) { FormModelsChanged = true; }
        protected override void OnClearComplete() { FormModelsChanged = true; }
    }

    #endregion
}

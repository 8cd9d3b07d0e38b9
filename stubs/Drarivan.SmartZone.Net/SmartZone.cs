// Stand-in for the public part of the SDK maker's SmartZone ICR and SmartZone OCR wrappers
// (Drarivan.SmartZoneICRSdk, Drarivan.SmartZoneOCRSdk): the classes and exceptions that DrarivanOCR and the
// wrapper fragments in Drarivan.SmartZoneICR.Net (ICR) and Drarivan.SmartZoneOCR.Net (OCR) use and the tree lacks. The two
// wrappers have the same public shape, so this one file is compiled into both: Drarivan.SmartZoneICR.Net's project defines
// SMARTZONE_ICR. Written from the callers. The recognition settings are kept and written as an
// instruction string in managed code; the reading itself is handed to the native SmartZone worker
// through the fragment's worker interop (WorkerInterop / WorkerNative); off Windows that is the
// stand-in worker of stubs/DrarivanWorkers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
#if SMARTZONE_ICR
using Worker = App.Recognition.WorkerInterop;
using Errors = App.Recognition.ErrorCodeMapper;
using Engine = Drarivan.SmartZoneICRSdk.SmartZoneICR;
using EngineException = Drarivan.SmartZoneICRSdk.SmartZoneICRException;
#else
using Worker = ErrorHandling.WorkerNative;
using Errors = ErrorHandling.ErrorMapper;
using Engine = Drarivan.SmartZoneOCRSdk.SmartZoneOCR;
using EngineException = Drarivan.SmartZoneOCRSdk.SmartZoneOCRException;
#endif

#if SMARTZONE_ICR
namespace Drarivan.SmartZoneICRSdk
#else
namespace Drarivan.SmartZoneOCRSdk
#endif
{
    public enum EvaluationMode
    {
        Automatic = 0,
        Timeout = 1
    }

    public enum Language
    {
        English = 0,
        Danish,
        Dutch,
        Finnish,
        French,
        German,
        Italian,
        Norwegian,
        Portuguese,
        Spanish,
        Swedish,
        WesternEuropean = 0xFF
    }

    public enum FieldType
    {
#if SMARTZONE_ICR
        UnknownFieldType = 0
#else
        Unknown = 0
#endif
    }

    /// <summary>The characters a reader may return, with the language they are read in.</summary>
    public class CharacterSet
    {
        private const string digits = "0123456789";
        private const string upper = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string lower = "abcdefghijklmnopqrstuvwxyz";
        private const string punctuation = ".,;:!?'\"-()/";
        private const string arithmeticSymbols = "+-*/=()%.,";
        private const string currencySymbols = "$€£¥.,";

        private CharacterSet(string name, string contents)
        {
            Name = name;
            Contents = contents;
        }

        public string Name { get; private set; }
        public string Contents { get; private set; }
        public Language Language { get; set; }

        public static CharacterSet AllCharacters { get { return new CharacterSet("AllCharacters", digits + upper + lower + punctuation + "+*=%$&#@ "); } }
        public static CharacterSet AlphaNumeric { get { return new CharacterSet("AlphaNumeric", digits + upper + lower); } }
        public static CharacterSet Arithmetic { get { return new CharacterSet("Arithmetic", digits + arithmeticSymbols); } }
        public static CharacterSet ArithmeticSymbols { get { return new CharacterSet("ArithmeticSymbols", arithmeticSymbols); } }
        public static CharacterSet Currency { get { return new CharacterSet("Currency", digits + currencySymbols); } }
        public static CharacterSet CurrencySymbols { get { return new CharacterSet("CurrencySymbols", currencySymbols); } }
        public static CharacterSet Digits { get { return new CharacterSet("Digits", digits); } }
        public static CharacterSet LowerCase { get { return new CharacterSet("LowerCase", lower); } }
        public static CharacterSet PhoneNumber { get { return new CharacterSet("PhoneNumber", digits + "+-() "); } }
        public static CharacterSet Punctuation { get { return new CharacterSet("Punctuation", punctuation); } }
        public static CharacterSet UpperCase { get { return new CharacterSet("UpperCase", upper); } }

        internal static CharacterSet FromName(string name)
        {
            var property = typeof(CharacterSet).GetProperty(name ?? "", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            return property == null ? AllCharacters : (CharacterSet)property.GetValue(null, null);
        }
    }

    public class Segmentation
    {
        public int MinimumTextLineHeight { get; set; }
        public bool MultipleTextLines { get; set; }
        public bool SplitMergedChars { get; set; }
        public bool SplitOverlappingChars { get; set; }
        public bool DetectSpaces { get; set; }
    }

    /// <summary>Text read from one zone, with the lowest character confidence (0..100).</summary>
    public class TextResult
    {
        public string Text { get; internal set; }
        public int Confidence { get; internal set; }
    }

    public class Reader
    {
        private readonly Engine owner;

        internal Reader(Engine owner)
        {
            this.owner = owner;
            Area = Rectangle.Empty;
            CharacterSet = CharacterSet.AllCharacters;
            Segmentation = new Segmentation();
        }

        public Rectangle Area { get; set; }
        public CharacterSet CharacterSet { get; set; }
        public FieldType FieldType { get; set; }
        public int MinimumCharacterConfidence { get; set; }
        public Segmentation Segmentation { get; private set; }

        /// <summary>Reads the text of a 1-bpp image (the Area of it, if set) with the native engine.</summary>
        public TextResult AnalyzeField(Bitmap image)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            if (image.PixelFormat != PixelFormat.Format1bppIndexed)
                throw new BitDepthException(0, "The Image passed must be Bitonal.");
            return owner.Analyze(image);
        }
    }

    public class Licensing
    {
        internal string SolutionName;
        internal uint[] SolutionKey;
        internal string OEMLicenseKey;

        public void SetSolutionName(string name) { SolutionName = name; }
        public void SetSolutionKey(long key1, long key2, long key3, long key4)
        {
            SolutionKey = new uint[] { checked((uint)key1), checked((uint)key2), checked((uint)key3), checked((uint)key4) };
        }
        public void SetOEMLicenseKey(string key) { OEMLicenseKey = key; }
        public EvaluationMode EvaluationMode { get; set; }
    }

    /// <summary>One SmartZone reader: its settings and the instruction string they make.</summary>
#if SMARTZONE_ICR
    public class SmartZoneICR : IDisposable
    {
        private const string Product = "SmartZoneICR";

        public SmartZoneICR()
#else
    public class SmartZoneOCR : IDisposable
    {
        private const string Product = "SmartZoneOCR";

        public SmartZoneOCR()
#endif
        {
            Reader = new Reader(this);
            Licensing = new Licensing();
        }

        public Reader Reader { get; private set; }
        public Licensing Licensing { get; private set; }

        /// <summary>Writes the reader settings as an instruction string (key=value;...).</summary>
        public string WriteToStream()
        {
            Rectangle a = Reader.Area;
            Segmentation s = Reader.Segmentation;
            var c = CultureInfo.InvariantCulture;
            return string.Join(";", new[]
            {
                "Area=" + string.Format(c, "{0},{1},{2},{3}", a.X, a.Y, a.Width, a.Height),
                "CharacterSet=" + Reader.CharacterSet.Name,
                "Language=" + ((int)Reader.CharacterSet.Language).ToString(c),
                "FieldType=" + ((int)Reader.FieldType).ToString(c),
                "MinimumCharacterConfidence=" + Reader.MinimumCharacterConfidence.ToString(c),
                "MinimumTextLineHeight=" + s.MinimumTextLineHeight.ToString(c),
                "MultipleTextLines=" + s.MultipleTextLines,
                "SplitMergedChars=" + s.SplitMergedChars,
                "SplitOverlappingChars=" + s.SplitOverlappingChars,
                "DetectSpaces=" + s.DetectSpaces
            });
        }

        /// <summary>Sets the reader from an instruction string made by WriteToStream.</summary>
        public void ReadFromStream(string stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            var values = new Dictionary<string, string>();
            foreach (string pair in stream.Split(';'))
            {
                int i = pair.IndexOf('=');
                if (i > 0)
                    values[pair.Substring(0, i)] = pair.Substring(i + 1);
            }
            try
            {
                var c = CultureInfo.InvariantCulture;
                string[] a = values["Area"].Split(',');
                Reader.Area = new Rectangle(int.Parse(a[0], c), int.Parse(a[1], c), int.Parse(a[2], c), int.Parse(a[3], c));
                Reader.CharacterSet = CharacterSet.FromName(values["CharacterSet"]);
                Reader.CharacterSet.Language = (Language)int.Parse(values["Language"], c);
                Reader.FieldType = (FieldType)int.Parse(values["FieldType"], c);
                Reader.MinimumCharacterConfidence = int.Parse(values["MinimumCharacterConfidence"], c);
                Reader.Segmentation.MinimumTextLineHeight = int.Parse(values["MinimumTextLineHeight"], c);
                Reader.Segmentation.MultipleTextLines = bool.Parse(values["MultipleTextLines"]);
                Reader.Segmentation.SplitMergedChars = bool.Parse(values["SplitMergedChars"]);
                Reader.Segmentation.SplitOverlappingChars = bool.Parse(values["SplitOverlappingChars"]);
                Reader.Segmentation.DetectSpaces = bool.Parse(values["DetectSpaces"]);
            }
            catch (Exception e)
            {
                throw new FormatException("The instruction string is not a " + Product + " instruction.", e);
            }
        }

        private static void Check(int error)
        {
            if (error != 0)
                Errors.HandleError(error);
        }

        internal TextResult Analyze(Bitmap image)
        {
#if SMARTZONE_ICR
            Worker.EnsureLoaderInitialized();
#else
            Worker.Initialize();
#endif
            IntPtr workspace = IntPtr.Zero, smartZone = IntPtr.Zero, unused;
            BitmapData data = null;
            try
            {
                Check(Worker.WorkerInitialize(out workspace, Product, 0, null, IntPtr.Zero));
                Check(Worker.WorkerInitialize2(workspace, out unused));
                Check(Worker.WorkerInitializeSmartZone(workspace, out smartZone));
                if (Licensing.SolutionName != null)
                    Check(Worker.WorkerSetSolutionName(smartZone, Licensing.SolutionName));
                if (Licensing.SolutionKey != null)
                    Check(Worker.WorkerSetSolutionKey(smartZone, Licensing.SolutionKey[0], Licensing.SolutionKey[1], Licensing.SolutionKey[2], Licensing.SolutionKey[3]));
                if (Licensing.OEMLicenseKey != null)
                    Check(Worker.WorkerSetOEMLicenseKey(smartZone, Licensing.OEMLicenseKey));
                Check(Worker.WorkerSetEvalMode(smartZone, Licensing.EvaluationMode));

                Rectangle area = Reader.Area.IsEmpty ? new Rectangle(0, 0, image.Width, image.Height) : Reader.Area;
                Check(Worker.WorkerSetArea(smartZone, area.X, area.Y, area.Width, area.Height));
                Check(Worker.WorkerSetCharacterSetString(smartZone, Reader.CharacterSet.Contents));
                Check(Worker.WorkerSetCharacterSetLanguage(smartZone, (int)Reader.CharacterSet.Language));
                Check(Worker.WorkerSetFieldType(smartZone, (int)Reader.FieldType));
                Check(Worker.WorkerSetMinimumCharacterConfidence(smartZone, Reader.MinimumCharacterConfidence));
                Check(Worker.WorkerSetSegmentationMinimumTextLineHeight(smartZone, Reader.Segmentation.MinimumTextLineHeight));
                Check(Worker.WorkerSetSegmentationMultipleTextLines(smartZone, Reader.Segmentation.MultipleTextLines));
                Check(Worker.WorkerSetSegmentationSplitMergedChars(smartZone, Reader.Segmentation.SplitMergedChars));
                Check(Worker.WorkerSetSegmentationSplitOverlappingChars(smartZone, Reader.Segmentation.SplitOverlappingChars));
                Check(Worker.WorkerSetSegmentationDetectSpaces(smartZone, Reader.Segmentation.DetectSpaces));

                data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, image.PixelFormat);
#if SMARTZONE_ICR
                Check(Worker.WorkerAnalyzeFieldBitmap1bpp(smartZone, data.Stride, data.Width, data.Height, (int)image.HorizontalResolution, data.Scan0));
#else
                Check(Worker.WorkerAnalyzeFieldBitmap1bpp(smartZone, data.Width, data.Height, data.Stride, (int)image.HorizontalResolution, data.Scan0));
#endif

                var text = new StringBuilder();
                int confidence = 100, lines;
                Check(Worker.WorkerGetTextBlockNumberTextLines(smartZone, out lines));
                for (int line = 0; line < lines; line++)
                {
                    int characters;
                    Check(Worker.WorkerSelectTextLine(smartZone, line));
                    Check(Worker.WorkerGetTextLineNumberCharacters(smartZone, out characters));
                    if (line > 0)
                        text.Append(Environment.NewLine);
                    for (int i = 0; i < characters; i++)
                    {
                        IntPtr character;
                        int characterConfidence;
                        Check(Worker.WorkerSelectCharacter(smartZone, i));
                        Check(Worker.WorkerGetCharacterText(smartZone, 0, out character));
                        Check(Worker.WorkerGetCharacterConfidence(smartZone, 0, out characterConfidence));
                        text.Append(Marshal.PtrToStringUni(character));
                        confidence = Math.Min(confidence, characterConfidence);
                    }
                }
                return new TextResult { Text = text.ToString(), Confidence = text.Length == 0 ? 0 : confidence };
            }
            finally
            {
                if (data != null)
                    image.UnlockBits(data);
                if (smartZone != IntPtr.Zero)
                    Worker.WorkerDestroySmartZone(smartZone);
                if (workspace != IntPtr.Zero)
                    Worker.WorkerDestroyWorkspace(workspace);
#if SMARTZONE_ICR
                Worker.ReleaseLoader();
#else
                Worker.Release();
#endif
            }
        }

        public void Dispose()
        {
        }
    }

    #region Exceptions

#if SMARTZONE_ICR
    [Serializable]
    public class SmartZoneICRException : Exception
    {
        public SmartZoneICRException() { }
        public SmartZoneICRException(int errorNumber) { }
        public SmartZoneICRException(string message) : base(message) { }
        public SmartZoneICRException(int errorNumber, string message) : base(message) { }
        public SmartZoneICRException(string message, Exception innerException) : base(message, innerException) { }
        protected SmartZoneICRException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
#else
    [Serializable]
    public class SmartZoneOCRException : Exception
    {
        public SmartZoneOCRException() { }
        public SmartZoneOCRException(int errorNumber) { }
        public SmartZoneOCRException(string message) : base(message) { }
        public SmartZoneOCRException(int errorNumber, string message) : base(message) { }
        public SmartZoneOCRException(string message, Exception innerException) : base(message, innerException) { }
        protected SmartZoneOCRException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
#endif

    [Serializable]
    public sealed class OutOfMemoryException : EngineException
    {
        public OutOfMemoryException(int errorNumber, string message) : base(errorNumber, message) { }
        private OutOfMemoryException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public sealed class BitDepthException : EngineException
    {
        public BitDepthException(int errorNumber, string message) : base(errorNumber, message) { }
        private BitDepthException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public sealed class InvalidStateException : EngineException
    {
        public InvalidStateException(int errorNumber, string message) : base(errorNumber, message) { }
        private InvalidStateException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public sealed class InvalidFieldTypeException : EngineException
    {
        public InvalidFieldTypeException(int errorNumber, string message) : base(errorNumber, message) { }
        private InvalidFieldTypeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public sealed class InvalidRegularExpressionException : EngineException
    {
        public InvalidRegularExpressionException(int errorNumber, string message) : base(errorNumber, message) { }
        private InvalidRegularExpressionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public sealed class EmptyDataValidationListException : EngineException
    {
        public EmptyDataValidationListException(int errorNumber, string message) : base(errorNumber, message) { }
        private EmptyDataValidationListException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public sealed class InvalidLicenseException : EngineException
    {
        public InvalidLicenseException(int errorNumber, string message) : base(errorNumber, message) { }
        private InvalidLicenseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public sealed class TimeoutErrorException : EngineException
    {
        public TimeoutErrorException(int errorNumber, string message) : base(errorNumber, message) { }
        private TimeoutErrorException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public sealed class ImageNotAvailableException : EngineException
    {
        public ImageNotAvailableException(int errorNumber, string message) : base(errorNumber, message) { }
        private ImageNotAvailableException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public sealed class InternalException : EngineException
    {
        public InternalException(string message) : base(message) { }
        public InternalException(int errorNumber, string message) : base(errorNumber, message) { }
        private InternalException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public sealed class InvalidAreaException : EngineException
    {
        public InvalidAreaException(int errorNumber, string message) : base(errorNumber, message) { }
        private InvalidAreaException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }


    #endregion
}

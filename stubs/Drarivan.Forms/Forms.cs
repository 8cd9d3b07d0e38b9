// Stand-in for the maker's Forms API layer (namespaces Drarivan.Forms and DrarivanFormsApi), which
// DrarivanOCR (OCRManager, converters, results) and ZonalOCR use and the tree lacks, in the form the product
// calls it: a four-argument Processor.ProcessImage. Written from the callers. It runs its steps
// through the maker's wrappers: FormFix identifies the page against the form set and registers it,
// drops out each field, SmartZone OCR/ICR reads text zones and BarcodeReader reads barcode
// zones. Off Windows the wrappers' native workers are the stand-ins of stubs/DrarivanWorkers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using Drarivan.FormDirectorSdk;
using Drarivan.FormFixSdk;
using Drarivan.ScanFixXpressSdk;
using Drarivan.SmartZoneICRSdk;
using Drarivan.SmartZoneOCRSdk;
using DrarivanFormsApi;

namespace DrarivanFormsApi
{
    /// <summary>Text read from a field, with its confidence (0..100).</summary>
    public class CommonTextResult
    {
        public string Text { get; set; }
        public int Confidence { get; set; }
    }
}

namespace Drarivan.Forms
{
    /// <summary>The licence of one SDK component: a solution name, a key of four codes, an OEM key.</summary>
    public class ComponentLicense
    {
        public string SolutionName { get; set; }
        public string OEMLicenseKey { get; set; }
        public long Code1 { get; set; }
        public long Code2 { get; set; }
        public long Code3 { get; set; }
        public long Code4 { get; set; }
        public bool SolutionNameSet { get; set; }
        public bool SolutionKeySet { get; set; }
        public bool OemLicenseKeySet { get; set; }
    }

    /// <summary>The licences of the SDK components the product uses.</summary>
    public class LicenseKeychain
    {
        public ComponentLicense FormFix { get; set; }
        public ComponentLicense FormDirector { get; set; }
        public ComponentLicense SmartZoneOcr { get; set; }
        public ComponentLicense SmartZoneIcr { get; set; }
        public ComponentLicense ImagXpress { get; set; }
        public ComponentLicense PdfXpress { get; set; }

        /// <summary>
        /// The product's licence keys. None ship with the tree, so every component is left
        /// unlicensed and runs in its evaluation mode.
        /// </summary>
        public static LicenseKeychain GetLicense()
        {
            return new LicenseKeychain
            {
                FormFix = new ComponentLicense(),
                FormDirector = new ComponentLicense(),
                SmartZoneOcr = new ComponentLicense(),
                SmartZoneIcr = new ComponentLicense(),
                ImagXpress = new ComponentLicense(),
                PdfXpress = new ComponentLicense()
            };
        }
    }

    public class DebugOptions
    {
        public bool DebugEnabled { get; set; }
        public string LogFile { get; set; }
    }

    /// <summary>Creates and licenses the SDK components; the FormFix workspace is made on first use.</summary>
    public class ComponentManager : IDisposable
    {
        private readonly LicenseKeychain license;
        private readonly DebugOptions debugOptions;
        private FormFix formFix;

        public ComponentManager(LicenseKeychain license, DebugOptions debugOptions)
        {
            if (license == null)
                throw new ArgumentNullException("license");
            this.license = license;
            this.debugOptions = debugOptions ?? new DebugOptions();
        }

        /// <summary>
        /// Hands a component its licence when both the solution name and key are set (the OEM key
        /// only on top of them); otherwise the component is put in its evaluation mode.
        /// </summary>
        private static void ApplyLicense(ComponentLicense l, Action<string> setSolutionName, Action<long, long, long, long> setSolutionKey,
            Action<string> setOemLicenseKey, Action setEvaluationMode)
        {
            if (l != null && l.SolutionNameSet && l.SolutionKeySet)
            {
                setSolutionName(l.SolutionName);
                setSolutionKey(l.Code1, l.Code2, l.Code3, l.Code4);
                if (l.OemLicenseKeySet)
                    setOemLicenseKey(l.OEMLicenseKey);
            }
            else
            {
                setEvaluationMode();
            }
        }

        public FormFix FormFix
        {
            get
            {
                if (formFix == null)
                {
                    var created = new FormFix();
                    ApplyLicense(license.FormFix, created.Licensing.SetSolutionName, created.Licensing.SetSolutionKey, created.Licensing.SetOEMLicenseKey,
                        () => created.Licensing.EvaluationMode = Drarivan.FormFixSdk.EvaluationMode.Timeout);
                    if (debugOptions.DebugEnabled)
                    {
                        created.Debug = true;
                        created.DebugLogFile = debugOptions.LogFile;
                    }
                    formFix = created;
                }
                return formFix;
            }
        }

        public FormDirector CreateFormDirector()
        {
            var director = new FormDirector();
            ApplyLicense(license.FormDirector, director.Licensing.SetSolutionName, director.Licensing.SetSolutionKey, director.Licensing.SetOEMLicenseKey,
                () => director.Licensing.EvaluationMode = Drarivan.FormDirectorSdk.EvaluationMode.Timeout);
            return director;
        }

        public SmartZoneOCR GetSmartZoneOcr()
        {
            var smartZone = new SmartZoneOCR();
            ApplyLicense(license.SmartZoneOcr, smartZone.Licensing.SetSolutionName, smartZone.Licensing.SetSolutionKey, smartZone.Licensing.SetOEMLicenseKey,
                () => smartZone.Licensing.EvaluationMode = Drarivan.SmartZoneOCRSdk.EvaluationMode.Timeout);
            return smartZone;
        }

        public void ReleaseSmartZoneOcr(SmartZoneOCR smartZone)
        {
            if (smartZone != null)
                smartZone.Dispose();
        }

        public SmartZoneICR GetSmartZoneIcr()
        {
            var smartZone = new SmartZoneICR();
            ApplyLicense(license.SmartZoneIcr, smartZone.Licensing.SetSolutionName, smartZone.Licensing.SetSolutionKey, smartZone.Licensing.SetOEMLicenseKey,
                () => smartZone.Licensing.EvaluationMode = Drarivan.SmartZoneICRSdk.EvaluationMode.Timeout);
            return smartZone;
        }

        public void ReleaseSmartZoneIcr(SmartZoneICR smartZone)
        {
            if (smartZone != null)
                smartZone.Dispose();
        }

        public ScanFix GetScanFix()
        {
            return new ScanFix();
        }

        public void ReleaseScanFix(ScanFix scanFix)
        {
            if (scanFix != null)
                scanFix.Dispose();
        }

        public void Dispose()
        {
            if (formFix != null)
            {
                formFix.Dispose();
                formFix = null;
            }
        }
    }

    public enum IdentificationState
    {
        NotIdentified = 0,
        Identified = 1
    }

    public class IdentificationMatch
    {
        public int FormDefinitionIndex { get; set; }
        public int MatchConfidence { get; set; }
    }

    public class FormIdentification
    {
        public IdentificationState State { get; set; }
        public IdentificationMatch BestMatch { get; set; }
    }

    public class FieldResult
    {
        public string FieldName { get; set; }
        public object Result { get; set; }
    }

    public class FormResult : IDisposable
    {
        public Bitmap AlignedImage { get; set; }
        public Bitmap IdentificationInputImage { get; set; }
        public FormIdentification IdentificationResult { get; set; }
        public IEnumerable<FieldResult> FieldResults { get; set; }

        public void Dispose()
        {
            if (AlignedImage != null)
                AlignedImage.Dispose();
            if (IdentificationInputImage != null)
                IdentificationInputImage.Dispose();
            AlignedImage = null;
            IdentificationInputImage = null;
        }
    }

    /// <summary>Identifies a page against a form set and reads the fields of the form it matches.</summary>
    public class Processor : IDisposable
    {
        private readonly FormSetFile formSet;
        private readonly ComponentManager componentManager;
        private readonly Dictionary<string, string> dataItems = new Dictionary<string, string>();

        public Processor(FormSetFile formSet, ComponentManager componentManager)
        {
            if (formSet == null)
                throw new ArgumentNullException("formSet");
            if (componentManager == null)
                throw new ArgumentNullException("componentManager");
            this.formSet = formSet;
            this.componentManager = componentManager;
        }

        /// <summary>
        /// bw is the 1-bpp page that is identified, aligned and read; original is the page as
        /// scanned, which barcode zones are read from. A page matching below identificationConfidence
        /// is not identified, and its fields are read only when recognizeLowConfidence is set.
        /// </summary>
        public FormResult ProcessImage(Bitmap bw, Bitmap original, int identificationConfidence, bool recognizeLowConfidence)
        {
            if (bw == null)
                throw new ArgumentNullException("bw");
            FormFix formFix = componentManager.FormFix;
            var result = new FormResult
            {
                IdentificationInputImage = new Bitmap(bw),
                IdentificationResult = new FormIdentification { State = IdentificationState.NotIdentified },
                FieldResults = new List<FieldResult>()
            };

            var models = new List<FormModel>();
            using (var identification = new IdentificationProcessor(formFix))
            using (FormImage page = FormImage.FromBitmap(bw, formFix))
            {
                try
                {
                    identification.ReadChecksum += (s, e) => e.Checksum = formSet.GetTemplateHashCode();
                    identification.ReadDataItem += (s, e) => { string c; e.Content = dataItems.TryGetValue(e.Type, out c) ? c : null; };
                    identification.WriteDataItem += (s, e) => dataItems[e.Type] = e.Content;
                    identification.ReadFromStream(formSet.Identification.Content);

                    for (int i = 0; i < formSet.FormDefinitions.Count; i++)
                    {
                        var model = new FormModel(formFix);
                        models.Add(model);
                        using (Bitmap template = formSet.FormDefinitions[i].TemplateImages[0].Bitmap)
                        using (FormImage templateImage = FormImage.FromBitmap(template, formFix))
                        {
                            model.SetToCopyOfImage(templateImage);
                        }
                        identification.FormModels.Add(model);
                    }

                    using (Drarivan.FormFixSdk.IdentificationResult identified = identification.Identify(page))
                    {
                        int index = identified.FormModelIndex;
                        if (index < 0)
                            return result;

                        int confidence = identified.GetConfidence(index, identified.DetectedOrientation);
                        result.IdentificationResult.BestMatch = new IdentificationMatch { FormDefinitionIndex = index, MatchConfidence = confidence };
                        bool confident = confidence >= identificationConfidence;
                        if (confident)
                            result.IdentificationResult.State = IdentificationState.Identified;
                        if (!confident && !recognizeLowConfidence)
                            return result;

                        RegistrationResult registration = identified.RegistrationResult;
                        if (registration == null || registration.State == RegistrationState.Failed)
                            return result;
                        using (FormImage aligned = registration.AlignImage(page))
                        {
                            result.AlignedImage = aligned.ToBitmap();
                        }

                        result.FieldResults = ReadFields(formSet.FormDefinitions[index], page, registration, original);
                    }
                }
                finally
                {
                    identification.FormModels.Clear();
                    foreach (FormModel model in models)
                        model.Dispose();
                }
            }
            return result;
        }

        private List<FieldResult> ReadFields(FormDefinition form, FormImage page, RegistrationResult registration, Bitmap original)
        {
            var results = new List<FieldResult>();
            for (int i = 0; i < form.Fields.Count; i++)
            {
                Drarivan.FormDirectorSdk.Field field = form.Fields[i];
                using (Bitmap fieldImage = DropOut(field, page, registration))
                {
                    foreach (DataItem operation in field.Operations)
                    {
                        CommonTextResult text = Recognize(field, operation, fieldImage, original);
                        if (text != null)
                            results.Add(new FieldResult { FieldName = field.Name, Result = text });
                    }
                }
            }
            return results;
        }

        // Registers the field against the page and clips it out as its construction instruction says.
        private Bitmap DropOut(Drarivan.FormDirectorSdk.Field field, FormImage page, RegistrationResult registration)
        {
            using (var dropOut = new DropOutProcessor(componentManager.FormFix))
            {
                if (field.Construction != null && field.Construction.Type == "FormFix/DropOut")
                    dropOut.ReadFromStream(field.Construction.Content);
                dropOut.Area = field.Location;
                using (DropOutResult clipped = dropOut.CreateImageOfField(page, registration))
                {
                    return clipped.Image.ToBitmap();
                }
            }
        }

        private CommonTextResult Recognize(Drarivan.FormDirectorSdk.Field field, DataItem operation, Bitmap fieldImage, Bitmap original)
        {
            switch (operation.Type)
            {
                case "SmartZoneOCR/Recognition":
                    {
                        SmartZoneOCR ocr = componentManager.GetSmartZoneOcr();
                        try
                        {
                            ocr.ReadFromStream(operation.Content);
                            Drarivan.SmartZoneOCRSdk.TextResult read = ocr.Reader.AnalyzeField(fieldImage);
                            return new CommonTextResult { Text = read.Text, Confidence = read.Confidence };
                        }
                        finally
                        {
                            componentManager.ReleaseSmartZoneOcr(ocr);
                        }
                    }
                case "SmartZoneICR/Recognition":
                    {
                        SmartZoneICR icr = componentManager.GetSmartZoneIcr();
                        try
                        {
                            icr.ReadFromStream(operation.Content);
                            Drarivan.SmartZoneICRSdk.TextResult read = icr.Reader.AnalyzeField(fieldImage);
                            return new CommonTextResult { Text = read.Text, Confidence = read.Confidence };
                        }
                        finally
                        {
                            componentManager.ReleaseSmartZoneIcr(icr);
                        }
                    }
                case "Barcode/Recognition":
                    {
                        // The barcode type travels in the field's UserTag (BarcodeFieldConverter).
                        var type = (BarcodeReader.BarcodeType)Convert.ToInt32(field.UserTag);
                        string text = null;
                        if (original != null)
                        {
                            Rectangle zone = Rectangle.Intersect(field.Location, new Rectangle(0, 0, original.Width, original.Height));
                            if (zone.Width > 0 && zone.Height > 0)
                            {
                                using (Bitmap crop = original.Clone(zone, PixelFormat.Format24bppRgb))
                                {
                                    text = BarcodeReader.BarcodeReader.Read(crop, type);
                                }
                            }
                        }
                        if (string.IsNullOrEmpty(text))
                            text = BarcodeReader.BarcodeReader.Read(fieldImage, type);
                        return new CommonTextResult { Text = text ?? string.Empty, Confidence = string.IsNullOrEmpty(text) ? 0 : 100 };
                    }
                default:
                    return null;
            }
        }

        public void Dispose()
        {
        }
    }
}

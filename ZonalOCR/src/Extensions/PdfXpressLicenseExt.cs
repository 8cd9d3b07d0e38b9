/*
 * Applies a component license to a PdfXpress instance. A solution name and key are set only when
 * both are present, with an optional OEM key added after them; otherwise the instance falls back
 * to evaluation mode.
 */
using Drarivan.PdfXpressSdk;
using Drarivan.Forms;

namespace ZonalOCR.Extensions
{
    public static class PdfXpressLicenseExt
    {
        public static void SetLicense(this PdfXpress pdfXpress, ComponentLicense license)
        {
            // Both the name and the key must be set; if either one is missing, the whole license
            // is skipped.
            if (license.SolutionNameSet && license.SolutionKeySet)
            {
                pdfXpress.Licensing.SetSolutionName(license.SolutionName);
                pdfXpress.Licensing.SetSolutionKey(license.Code1, license.Code2, license.Code3, license.Code4);
                // The OEM key is applied only after the solution name and key have been set.
                if (license.OemLicenseKeySet)
                {
                    pdfXpress.Licensing.SetOEMLicenseKey(license.OEMLicenseKey);
                }
            }
            else
            {
                pdfXpress.Licensing.EvaluationMode = EvaluationChoice.Evaluate;
            }
        }
    }
}

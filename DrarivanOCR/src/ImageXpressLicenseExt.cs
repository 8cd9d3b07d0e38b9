/*
 * Licenses an ImagXpress instance from a ComponentLicense, using the solution name and key codes
 * only when both are set. Otherwise it switches the instance to evaluation mode with a watermark.
 */
using Drarivan.Forms;
using Drarivan.ImagXpressSdk;

namespace DrarivanOCR
{
    /// <summary>
    /// Класс установки лицензии Drarivan.ImagxPress.
    /// </summary>
    public static class ImageXpressLicenseExt
    {
        /// <summary>
        /// Задание лицензии. Если задан SolutionName -> лицензия будет установлена
        /// </summary>
        public static void SetLicense(this ImagXpress imagXpress, ComponentLicense license)
        {
            if (license.SolutionNameSet && license.SolutionKeySet)
            {
                imagXpress.Licensing.SetSolutionName(license.SolutionName);
                imagXpress.Licensing.SetSolutionKey(license.Code1, license.Code2, license.Code3, license.Code4);
                // The OEM key is applied only inside this branch, so it is ignored unless the
                // solution name and key are also set.
                if (license.OemLicenseKeySet)
                {
                    imagXpress.Licensing.SetOEMLicenseKey(license.OEMLicenseKey);
                }
            }
            else
            {
                imagXpress.Licensing.EvaluationMode = EvaluationMode.EnableEvaluationWatermark;
            }
        }
    }
}

/*
 * Runs zone recognition for one page against one template. The entity fields become SDK fields,
 * the template becomes the FormDirector template image, and a form set built from it drives a
 * Processor over the page. The native FormResult is then turned into a PageRecognitionResult. Both
 * bitmaps pass through the converter, and only copies it reports as newly allocated are disposed,
 * so the caller keeps ownership of the bitmaps it passed in. The injected ComponentManager is
 * shared by every helper created per call.
 */
#region

using System.Collections.Generic;
using System.Drawing;
using Drarivan.FormDirectorSdk;
using Drarivan.Forms;
using DataAccess.EntityModel;

#endregion

namespace DrarivanOCR
{
    public class OCRManager : System.IDisposable
    {        
        /// <summary>
        /// Only its ImagXpress member is read, when building the bitmap converter.
        /// </summary>
        readonly LicenseKeychain license;
        private readonly ComponentManager componentManager;

        public OCRManager(LicenseKeychain _license, ComponentManager componentManager)
        {            
            license = _license;
            this.componentManager = componentManager;
        }

        /// <summary>
        /// identificationConfidence and recognizeFormWithLowConfidence go straight to ProcessImage;
        /// isTemplateContentExclude only affects field conversion.
        /// </summary>
        public PageRecognitionResult ProcessPage(System.Drawing.Bitmap page, System.Drawing.Bitmap template, List<DataAccess.EntityModel.Field> pageFields, int identificationConfidence = 0, bool isTemplateContentExclude = false, bool recognizeFormWithLowConfidence = false)
        {
            PageRecognitionResult nativeResult = null;
            var converterAccessor = new FieldConverterAccessor(componentManager);

            List<Drarivan.FormDirectorSdk.Field> fields = converterAccessor.Convert(pageFields, isTemplateContentExclude);
            var bitmapConverter = new BitmapConverter(license.ImagXpress, componentManager);
            var formSetCreator = new FormsetCreator(componentManager);
            using (FormDirector formDirector = componentManager.CreateFormDirector())
            {
                using (Drarivan.FormDirectorSdk.TemplateImage templateImage = new Drarivan.FormDirectorSdk.TemplateImage(formDirector))
                {
                    bool isTemplateAllocated = false;
                    Bitmap templateTo1Bbp = null;
                    bool isPageAllocated = false;
                    Bitmap pageTo1Bbp = null;
                    try
                    {
                        // The out flag records whether a new bitmap was made, so the finally block
                        // disposes only that copy and not the caller's template.
                        templateTo1Bbp = bitmapConverter.ConvertTo1BPPOrReturnCurrent(template, out isTemplateAllocated);
                    templateImage.Bitmap = templateTo1Bbp;
                        using (FormSetFile formSet = formSetCreator.PrepareFormSet(templateImage, fields, formDirector))
                        {
                            using (Drarivan.Forms.Processor processor = new Drarivan.Forms.Processor(formSet, componentManager))
                            {
                                pageTo1Bbp = bitmapConverter.ConvertTo1BPPOrReturnCurrent(page, out isPageAllocated);
                                using (FormResult formResult = processor.ProcessImage(pageTo1Bbp, page, identificationConfidence, recognizeFormWithLowConfidence))
                                {
                                    // Conversion runs inside the using so FormResult's images and
                                    // field results are read before it is disposed.
                                    nativeResult = PageRecognitionResult.ConvertFormResult(formResult);
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        if (isTemplateAllocated && templateTo1Bbp != null)
                        {
                            templateTo1Bbp.Dispose();
                        }

                        if (isPageAllocated && pageTo1Bbp != null)
                        {
                            pageTo1Bbp.Dispose();
                        }
                    }

                }
            }

            fields.Clear();

            return nativeResult;
        }
        #region IDisposable Members

        /// <summary>
        /// Holds nothing to release; the ComponentManager passed in is left to its owner.
        /// </summary>
        public void Dispose()
        {            
        }

        #endregion
    }

}

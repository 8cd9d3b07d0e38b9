using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.FormDirectorSdk;
using Drarivan.Forms;

namespace DrarivanOCR
{
    /// <summary>
    /// Picks a type-specific converter for each field and then adds the same FormFix dropout
    /// construction to every converted field.
    /// </summary>
    public class FieldConverterAccessor
    {
        private ComponentManager componentManager;

        public FieldConverterAccessor(ComponentManager componentManager)
        {
            this.componentManager = componentManager;
        }

        /// <summary>
        /// Конвертация списка полей SQL View в список Акусофтвоского поля.
        /// </summary>
        /// <param name="fields">Список полей из базы данных</param>
        /// <param name="isTemplateContentExclude">Параметр отвечает за то, что ExcludeSelectedAreas  должно быть выполнено при распознавании. true.</param>
        /// <returns></returns>
        public List<Field> Convert(List<DataAccess.EntityModel.Field> fields, bool isTemplateContentExclude)
        {
            var result = new List<Field>();

            // One converted field per input, in input order. A null list throws.
            foreach (var field in fields)
            {
                var convertedField = Convert(field, isTemplateContentExclude);
                result.Add(convertedField);
            }

            return result;
        }

        /// <summary>
        /// Выполняет конвертацию поля из SQL View в поле Акусофтовской библиотеки. Используется подобранный класс конвертации (OCR,ICR или Barcode)
        /// </summary>
        /// <param name="field">Поле SQL View из БД.</param>
        /// <param name="isTemplateContentExclude">Параметр отвечает за то, что ExcludeSelectedAreas  должно быть выполнено при распознавании.</param>
        /// <returns></returns>
        public Field Convert(DataAccess.EntityModel.Field field, bool isTemplateContentExclude)
        {
            IFieldConverter fieldConverter = GetFieldConverter(field);
            if (fieldConverter == null)
            {
                throw new Exception("Unknown Field Type");
            }
            var converterField = fieldConverter.Convert(field);

            // Set after the type-specific conversion, so every field type gets a dropout
            // instruction of the same kind.
            converterField.Construction.Type = "FormFix/DropOut";
            // Template content is excluded only when both the field flag and the caller's flag are
            // true. Otherwise the include mode is written.
            converterField.Construction.Content = GetDropOutString((field.IsTemplateDropOut && isTemplateContentExclude));

            return converterField;
        }

        /// <summary>
        /// Выбор конвертера для заданного поля. In-code определение поля происходит при помощи поля модели флажка типа поля.
        /// </summary>
        /// <param name="field">Поле SQL View из базы данных.</param>
        /// <returns></returns>
        private IFieldConverter GetFieldConverter(DataAccess.EntityModel.Field field)
        {
            // Order decides mixed flags: a field flagged as both barcode and OCR becomes barcode,
            // and ICR is used only when neither of those flags is set. A field with no flag falls
            // back to OCR.
            if (field.IsBarcodeField)
            {
                return new BarcodeFieldConverter(componentManager);
            }
            if (field.IsOcrField)
            {
                return new OcrFieldConverter(componentManager);
            }
            if (field.IsIcrField)
            {
                return new IcrFieldConverter(componentManager);
            }
           
            return new OcrFieldConverter(componentManager);
        }

        /// <summary>
        /// Получение конфигурационной строки для обеспечения эффекта вырезания шаблонного контента из изображения.
        /// </summary>
        /// <param name="isTemplateContentExclude"></param>
        /// <returns></returns>
        private string GetDropOutString(bool isTemplateContentExclude)
        {
            string result = string.Empty;
            // setup a dropout field
            using (var dropOut = new Drarivan.FormFixSdk.DropOutProcessor(componentManager.FormFix))
            {
                // Exclude mode turns reconstruction on. Include mode turns it off.
                if (isTemplateContentExclude)
                {
                    //Excludes the area selected by this instruction from OCR recognition. The image area specified will not be recognized.
                    dropOut.DropOutMethod = Drarivan.FormFixSdk.DropOutMethod.ExcludeSelectedAreas;
                    dropOut.PerformReconstruction = true;
                }
                else
                {
                    //includes the areas selected by this instruction for OCR recognition. The recognition engine only recognizes the image areas specified with this instruction.
                    dropOut.DropOutMethod = Drarivan.FormFixSdk.DropOutMethod.IncludeSelectedAreas;
                    dropOut.PerformReconstruction = false;
                }
                // The same misregistration tolerance is written in both modes.
                dropOut.AllowableMisRegistration = 5;

                try
                {

                    result = dropOut.WriteToStream();
                }
                catch (Drarivan.FormFixSdk.FormFixException exc)
                {
                    // The FormFix exception is kept as InnerException. Other exception types pass
                    // through unwrapped.
                    throw new Exception("DropOutProcessor - error writing to FormFix dropout instruction string", exc);
                }
            }
            return result;
        }
    }
}

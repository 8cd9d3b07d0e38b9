using System;
using System.Collections.Generic;
using Drarivan.Forms;
using Drarivan.FormDirectorSdk;


namespace DrarivanOCR
{
    /// <summary>
    /// Builds a form set holding one form definition, with a single template image and its fields.
    /// </summary>
    public class FormsetCreator
    {
        private Drarivan.Forms.ComponentManager componentManager;

        public FormsetCreator (Drarivan.Forms.ComponentManager componentManager)
        {
            this.componentManager = componentManager;
        }

        /// <summary>
        /// Создание форм-сета, для будущего создания набора распознавания.
        /// </summary>
        /// <param name="template">Шаблон, по которому распознается и ищется сходство с картинками.</param>
        /// <param name="fields">Поля для картинок. Каждая картинка - страница.</param>
        /// <param name="director">Громадный класс сеяния и жнения для распознавания файлов.</param>
        /// <returns></returns>
        public Drarivan.FormDirectorSdk.FormSetFile PrepareFormSet(
            Drarivan.FormDirectorSdk.TemplateImage template,
            List<Field> fields,
            FormDirector director
            )
        {
            var formSet = new FormSetFile(director);

            //формат FormFixIdentification настройка процессоров какие использовать
            formSet.Identification.Type = "FormFix/Identification";
            // The identification string is produced again on every call from a freshly created
            // FormFix processor.
            formSet.Identification.Content = GetIdentificationSettings();

            //определение шаблона и процесса распознавания  на основе шаблона.
            var form = new FormDefinitionFile(formSet);
            formSet.FormDefinitions.Add(form);

            // добавить iamges to template if necessary
            form.TemplateImages.Add(template);

            // добавление данных конкретному шаблону содержащему поля.
            if (fields != null)
            {
                // With null fields the form definition has its template image but no fields. The
                // given Field objects are added in list order.
                fields.ForEach(field => { form.Fields.Add(field); });
            }

            return formSet;
        }

        /// <summary>
        /// Задание конфигурации поиска сходства с файлами и опознавания.
        /// </summary>
        /// <returns></returns>
        public string GetIdentificationSettings()
        {
            string result = string.Empty;
            // setup our identification
            using (var identificationProc = new Drarivan.FormFixSdk.IdentificationProcessor(componentManager.FormFix))
            {
                // Quality and certainty are at 100 and the minimum confidence is 1. Rotated
                // identification is switched off for 90, 180 and 270 degrees, so rotated pages are
                // not tried.
                identificationProc.IdentificationQuality = 100;
                identificationProc.IdentificationCertainty = 100;
                identificationProc.MinimumIdentificationConfidence = 1;
                identificationProc.IdentifyRotated90 = false;
                identificationProc.IdentifyRotated180 = false;
                identificationProc.IdentifyRotated270 = false;
                try
                {
                    result = identificationProc.WriteToStream();
                }
                catch (Exception exc)
                {
                    // The original exception is kept as InnerException.
                    throw new Exception("IdentifyTabPanel - error writing to FormFix identification instruction string", exc);
                }
            }
            return result;
        }
    }
}

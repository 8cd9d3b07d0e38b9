using System;
using Drarivan.FormDirectorSdk;
using Drarivan.SmartZoneOCRSdk;
using Drarivan.Forms;
using System.Drawing;

namespace DrarivanOCR
{
    /// <summary>
    /// Класс для конвертации полей в формат понятный АккусофтНой библиотеке
    /// </summary>
    public class BarcodeFieldConverter : IFieldConverter
    {
        /// <summary>
        /// Shared component manager that lends and takes back the pooled SmartZone instances used
        /// to write recognition strings.
        /// </summary>
        private readonly ComponentManager componentManager;

        public BarcodeFieldConverter(ComponentManager componentManager)
        {
            this.componentManager = componentManager;
        }

        /// <summary>
        /// Метод конвертации sql-view поля в формат поля Акусофтовской библиотеки.
        /// </summary>
        /// <param name="field">Модель поля из базы данных.</param>
        /// <returns>Поле Акусофтовской библиотеки Drarivan.FormDirectorSdk.Field.</returns>
        public Field Convert(DataAccess.EntityModel.Field field)
        {
            // The database rectangle is used as is, with no inset as in the ICR converter. X, Y,
            // Width and Height must all have values, or .Value throws InvalidOperationException.
            var converterField = new Field()
            {
                Name = field.Name,
                Location = new Rectangle(field.X.Value, field.Y.Value, field.Width.Value, field.Height.Value)
            };

            var commonTypeItem = new DataItem { Type = "Pegasus/Type", Content = "OCR" };
            converterField.OtherDataItems.Add(commonTypeItem);
                             
            var recognitionItem = new DataItem { Type = "Barcode/Recognition", Content = EncodeField(field) };
            converterField.Operations.Add(recognitionItem);

            //поле с данными для использования в бд результата : содержит тип поля
            converterField.UserTag = field.Type;
            
            return converterField;
        }

        /// <summary>
        /// Получение на основе модели строкового представления поля. Для OCR, ICR, Barcode - SmartZone строка.
        /// </summary>
        /// <param name="field">Поле модели из базы данных.</param>
        /// <returns></returns>
        private string EncodeField(DataAccess.EntityModel.Field field)
        {
            // The SmartZone instance is borrowed from the component manager and handed back in
            // finally, so it is released whether writing succeeds or throws.
            var smartZoneBarcode = componentManager.GetSmartZoneOcr();
            smartZoneBarcode.Reader.Area = new Rectangle(field.X.Value, field.Y.Value, field.Width.Value, field.Height.Value);

            try
            {
                return smartZoneBarcode.WriteToStream();
            }
            catch (Exception exc)
            {
                // The SDK exception is kept as InnerException.
                throw new Exception("Error writing SmartZoneOCR instruction string", exc);
            }
            finally
            {
                componentManager.ReleaseSmartZoneOcr(smartZoneBarcode);
            }
        }
    }
}

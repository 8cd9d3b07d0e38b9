using System;
using Drarivan.FormDirectorSdk;
using Drarivan.SmartZoneICRSdk;
using Drarivan.Forms;
using System.Drawing;

namespace DrarivanOCR
{
    /// <summary>
    /// Класс конвертации icr полей из модели в Акусофтовскую библиотеку.
    /// </summary>
    public class IcrFieldConverter : IFieldConverter
    {
        /// <summary>
        /// Inset applied to each side of the field rectangle.
        /// </summary>
        private const int borderInaccurancy = 5; //погрешность универсальной версии границ

        private readonly ComponentManager componentManager;

        public IcrFieldConverter(ComponentManager componentManager)
        {
            this.componentManager = componentManager;
        }

        /// <summary>
        /// Конвертация в Icr поле Акусоффтовской библиотеки. Добавление тип бросков и зоны распознавания поля. При несоблюдении данного условия возможны неполные результаты распознавания (для SmartZoneIcr).
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public Field Convert(DataAccess.EntityModel.Field field)
        {
            // Shrinks the zone by 5 on every side. For example X=100, Y=50, Width=200, Height=40
            // gives (105, 55, 190, 30). A width or height of 10 or less gives a zero or negative
            // size.
            var converterField = new Field()
            {
                Name = field.Name,
                Location = new Rectangle(field.X.Value + borderInaccurancy, field.Y.Value + borderInaccurancy, field.Width.Value - borderInaccurancy * 2, field.Height.Value - borderInaccurancy * 2)
            };

            var commonTypeItem = new DataItem { Type = "Pegasus/Type", Content = "ICR" };
            converterField.OtherDataItems.Add(commonTypeItem);

            var recognitionItem = new DataItem { Type = "SmartZoneICR/Recognition", Content = EncodeField(field) };
            converterField.Operations.Add(recognitionItem);

            return converterField;
        }

        /// <summary>
        /// Определение типа бросков, которые выполняют наборы символов SmartZoneIcr распознвания.
        /// </summary>
        /// <param name="characterSet"></param>
        /// <returns></returns>
        private CharacterSet GetCharacterSet(int characterSet)
        {
            // Database codes 0 to 10 map to character sets. Any other value, including a negative
            // one, falls back to AllCharacters, the same as 0.
            switch (characterSet)
            {
                case 0:
                    return CharacterSet.AllCharacters;
                case 1:
                    return CharacterSet.AlphaNumeric;
                case 2:
                    return CharacterSet.Arithmetic;
                case 3:
                    return CharacterSet.ArithmeticSymbols;
                case 4:
                    return CharacterSet.Currency;
                case 5:
                    return CharacterSet.CurrencySymbols;
                case 6:
                    return CharacterSet.Digits;
                case 7:
                    return CharacterSet.LowerCase;
                case 8:
                    return CharacterSet.PhoneNumber;
                case 9:
                    return CharacterSet.Punctuation;
                case 10:
                    return CharacterSet.UpperCase;
                default:
                    return CharacterSet.AllCharacters;
            }
        }

        /// <summary>
        /// Получение на основе модели строкового представления поля. Для OCR, ICR, Barcode - SmartZone строка.
        /// </summary>
        /// <param name="field">Поле модели из базы данных</param>
        /// <returns></returns>
        private string EncodeField(DataAccess.EntityModel.Field field)
        {
            // Borrowed from the component manager and returned in finally, whether writing
            // succeeds or throws.
            var smartZoneIcr = componentManager.GetSmartZoneIcr();

            // The reader area is zeroed instead of set from the field. The field rectangle is
            // carried only by Field.Location.
            smartZoneIcr.Reader.Area = new Rectangle(0,0,0,0);

            //поддерживаемые бросками символы
            smartZoneIcr.Reader.CharacterSet = GetCharacterSet(field.CharacterSet);
            //свойства конкретнвого языка
            smartZoneIcr.Reader.CharacterSet.Language = (Language)field.Language;
            //тип поля для распознавания (пользовательский/пунктуационный)
            if (field.Type <= 255)
            {
                smartZoneIcr.Reader.FieldType = (FieldType)field.Type;
            }
            else
            {
                smartZoneIcr.Reader.FieldType = FieldType.UnknownFieldType;
            }
            //Установление минимального порога распознавания для перевода не в ошибочные символы.
            smartZoneIcr.Reader.MinimumCharacterConfidence = 10;

            //Установление минимального размера  текста
            smartZoneIcr.Reader.Segmentation.MinimumTextLineHeight = 8;

            //Чтение нескольких строк
            smartZoneIcr.Reader.Segmentation.MultipleTextLines = true;

            //разделение символов, перемешанных друг с другом
            smartZoneIcr.Reader.Segmentation.SplitMergedChars = true;

            //разделение  перекрывающихся символов
            smartZoneIcr.Reader.Segmentation.SplitOverlappingChars = true;

            //Позволяет определять пробелы в строке на основе метрик
            smartZoneIcr.Reader.Segmentation.DetectSpaces = true;

            try
            {
                return smartZoneIcr.WriteToStream();
            }
            catch (Exception exc)
            {
                // The SDK exception is kept as InnerException.
                throw new Exception("Error writing SmartZoneICR instruction string", exc);
            }
            finally
            {
                componentManager.ReleaseSmartZoneIcr(smartZoneIcr);
            }
        }
    }
}

/*
 * Turns an entity field into a FormDirector SDK field that carries a SmartZone OCR recognition
 * instruction. Convert shrinks the field rectangle, tags the field with an OCR type item and adds
 * the instruction. EncodeField produces that instruction by configuring a SmartZone instance
 * borrowed from the ComponentManager and serializing it to a string. The instance is handed back
 * in a finally block, so it is released whether serialization succeeds or fails.
 */
#region -------------  Imports  --------------------

using System;
using System.Drawing;
using Drarivan.FormDirectorSdk;
using Drarivan.Forms;
using Drarivan.SmartZoneOCRSdk;
using Field = DataAccess.EntityModel.Field;

#endregion

namespace DrarivanOCR
{
    public class OcrFieldConverter : IFieldConverter
    {
        /// <summary>
        /// Pixels trimmed from each side of a field's rectangle in Convert.
        /// </summary>
        private const int borderInaccurancy = 5;

        private readonly ComponentManager componentManager;

        public OcrFieldConverter(ComponentManager componentManager)
        {
            this.componentManager = componentManager;
        }

        public Drarivan.FormDirectorSdk.Field Convert(Field field)
        {
            var result = new Drarivan.FormDirectorSdk.Field { Name = field.Name };

            // X, Y, Width and Height must all have values, or .Value throws
            // InvalidOperationException. Example: a field at (100, 50) sized 200x40 becomes (105,
            // 55) sized 190x30.
            result.Location = new Rectangle(field.X.Value + borderInaccurancy,
                                            field.Y.Value + borderInaccurancy,
                                            field.Width.Value - 2 * borderInaccurancy,
                                            field.Height.Value - 2 * borderInaccurancy);

            // The type marker goes into OtherDataItems, while the recognition instruction below
            // goes into Operations.
            var dataItem = new DataItem { Type = "Pegasus/Type", Content = "OCR" };
            result.OtherDataItems.Add(dataItem);
            var smartZoneOCrDataItem = new DataItem
                                           {
                                               Type = "SmartZoneOCR/Recognition",
                                               Content = EncodeField(field)
                                           };
                
            result.Operations.Add(smartZoneOCrDataItem);
            return result;
        }

        /// <summary>
        /// Codes 0 to 10 select a specific set; any other code, negatives included, falls back to
        /// AllCharacters, the same as code 0.
        /// </summary>
        private CharacterSet GetCharacterSet(int characterSet)
        {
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
            }
            return CharacterSet.AllCharacters;
        }

        private string EncodeField(Field field)
        {
            var smartZone = componentManager.GetSmartZoneOcr();
            // The zone position is carried by the SDK field's Location, so the reader's own area
            // is left empty.
            smartZone.Reader.Area = new Rectangle(0, 0, 0, 0);
            smartZone.Reader.CharacterSet = GetCharacterSet(field.CharacterSet);
            smartZone.Reader.CharacterSet.Language = (Language)field.Language;
            // Types above 255 become FieldType.Unknown; smaller values, negatives included, are
            // cast as they are.
            if(field.Type <= 255)
                smartZone.Reader.FieldType = (FieldType) field.Type;
            else
                smartZone.Reader.FieldType = FieldType.Unknown;
            // These reader settings are the same for every field; only character set, language and
            // field type come from the entity.
            smartZone.Reader.MinimumCharacterConfidence = 15;
            smartZone.Reader.Segmentation.MinimumTextLineHeight = 8;
            smartZone.Reader.Segmentation.MultipleTextLines = true;
            smartZone.Reader.Segmentation.SplitMergedChars = true;
            smartZone.Reader.Segmentation.SplitOverlappingChars = true;
            smartZone.Reader.Segmentation.DetectSpaces = true;

            try
            {
                return smartZone.WriteToStream();
            }
            catch (Exception e)
            {
                // Any serialization failure is rethrown with the original as inner exception.
                throw new Exception("Error writing SmartZoneOCR instruction string", e);
            }
            finally 
            {
                componentManager.ReleaseSmartZoneOcr(smartZone);
            }
        }
    }
}

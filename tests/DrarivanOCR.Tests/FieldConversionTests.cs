using System.Drawing;
using System.Linq;
using DataAccess.EntityModel;
using Drarivan.Forms;
using DrarivanOCR;
using Xunit;

namespace DrarivanOCR.Tests
{
    // The converters FieldConverterAccessor picks for each field kind. Its own last step (the
    // FormFix dropout instruction) runs in ZonalOCR.Tests' FileRecognitionTests, through the FormFix worker.
    public class FieldConversionTests
    {
        private static readonly ComponentManager components = new ComponentManager(LicenseKeychain.GetLicense(), new DebugOptions());

        private static Field NewField(ArgusOCRFieldElementType kind, int type = 0)
        {
            return new Field { Name = "Total", X = 100, Y = 50, Width = 200, Height = 40, CharacterSet = 6, Language = 4, Type = type, FieldType = (int)kind };
        }

        [Fact]
        public void OcrFieldIsInsetAndCarriesItsRecognitionSettings()
        {
            var converted = new OcrFieldConverter(components).Convert(NewField(ArgusOCRFieldElementType.OCR_FIELD));

            Assert.Equal("Total", converted.Name);
            Assert.Equal(new Rectangle(105, 55, 190, 30), converted.Location);
            Assert.Equal("OCR", converted.OtherDataItems.Cast<Drarivan.FormDirectorSdk.DataItem>().Single(d => d.Type == "Pegasus/Type").Content);
            var operation = converted.Operations.Cast<Drarivan.FormDirectorSdk.DataItem>().Single();
            Assert.Equal("SmartZoneOCR/Recognition", operation.Type);

            var reader = new Drarivan.SmartZoneOCRSdk.SmartZoneOCR();
            reader.ReadFromStream(operation.Content);
            Assert.Equal("Digits", reader.Reader.CharacterSet.Name);
            Assert.Equal(Drarivan.SmartZoneOCRSdk.Language.French, reader.Reader.CharacterSet.Language);
            Assert.Equal(15, reader.Reader.MinimumCharacterConfidence);
        }

        [Fact]
        public void IcrFieldUsesTheIcrReaderAndFallsBackToUnknownType()
        {
            var converted = new IcrFieldConverter(components).Convert(NewField(ArgusOCRFieldElementType.OCR_FIELD_ICR, 300));

            Assert.Equal(new Rectangle(105, 55, 190, 30), converted.Location);
            Assert.Equal("ICR", converted.OtherDataItems.Cast<Drarivan.FormDirectorSdk.DataItem>().Single(d => d.Type == "Pegasus/Type").Content);
            var operation = converted.Operations.Cast<Drarivan.FormDirectorSdk.DataItem>().Single();
            Assert.Equal("SmartZoneICR/Recognition", operation.Type);

            var reader = new Drarivan.SmartZoneICRSdk.SmartZoneICR();
            reader.ReadFromStream(operation.Content);
            Assert.Equal(Drarivan.SmartZoneICRSdk.FieldType.UnknownFieldType, reader.Reader.FieldType);
            Assert.Equal(10, reader.Reader.MinimumCharacterConfidence);
        }

        [Fact]
        public void BarcodeFieldKeepsItsZoneAndCarriesTheBarcodeType()
        {
            var converted = new BarcodeFieldConverter(components).Convert(NewField(ArgusOCRFieldElementType.OCR_FIELD_BARCODE, 3));

            Assert.Equal(new Rectangle(100, 50, 200, 40), converted.Location);
            Assert.Equal(3, converted.UserTag);
            var operation = converted.Operations.Cast<Drarivan.FormDirectorSdk.DataItem>().Single();
            Assert.Equal("Barcode/Recognition", operation.Type);

            var reader = new Drarivan.SmartZoneOCRSdk.SmartZoneOCR();
            reader.ReadFromStream(operation.Content);
            Assert.Equal(new Rectangle(100, 50, 200, 40), reader.Reader.Area);
        }
    }
}

namespace DataAccess.EntityModel {

    /// <summary>
    /// Recognition type of a field's text, stored in Field.Type and read by ZonalOCR as FieldTextType
    /// (0 is general text).
    /// </summary>
    public enum ArgusOCRFieldType {
        Normal = 0
    }

    /// <summary>
    /// Characters a field may hold, stored in Field.CharacterSet and read by ZonalOCR as
    /// FieldCharacterSet and by DrarivanOCR as the engine's character set (1 is letters and digits).
    /// </summary>
    public enum ArgusOCRFieldCharacterSet {
        AZaz09 = 1
    }

    /// <summary>
    /// Field language, stored in Field.Language and read by ZonalOCR as FieldLanguage (0 is English).
    /// </summary>
    public enum ArgusOCRFieldLanguage {
        English = 0
    }

    /// <summary>
    /// Kind of zone, stored in Field.FieldType and read by ZonalOCR as FieldType: text, page number,
    /// barcode, handwriting.
    /// </summary>
    public enum ArgusOCRFieldElementType {
        OCR_FIELD = 0,
        OCR_FIELD_SPECIAL = 1,
        OCR_FIELD_BARCODE = 2,
        OCR_FIELD_ICR = 3
    }

    /// <summary>
    /// Template OCR mode, stored in Form.OcrMode and read by ZonalOCR as TemplateOcrMode (0 is the
    /// standard mode).
    /// </summary>
    public enum ArgusOcrMode {
        MachinePrint = 0
    }
}

/*
 * Carries a form field's name, layout and numeric type settings between entity and export file;
 * each value moves through the base class's reflective copy by matching name and type.
 */
using System;

namespace DataTransmission.DTO
{
    public class Field : DataTransferObject<DataAccess.EntityModel.Field>
    {
        public Field() { }
        public Field(DataAccess.EntityModel.Field field) : base(field) { }

        public string Name { get; set; }

        public int? X { get; set; }
        public int? Y { get; set; }
        public int? Width { get; set; }
        public int? Height { get; set; }
        public int PageNumber { get; set; }
        public bool IsTemplateDropOut { get; set; }

        public int Type { get; set; }

        public int CharacterSet { get; set; }

        public int Language { get; set; }

        public int FieldType { get; set; }
    }
}
